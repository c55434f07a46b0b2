/*
 * Registers a destination marker with the raycast manager that created it and removes it from the
 * manager's DestinationCircle collection when the marker is destroyed.
 */
using MimeRia.Camera;
using UnityEngine;

public class TargetCircleController : MonoBehaviour
{
    private ClickRaycastManager refRaycastManager;

    public void Initialize(ClickRaycastManager refRaycastMan)
    {
        refRaycastManager = refRaycastMan;
    }

    private void OnDestroy()
    {
        // Initialize must have been called before the object is destroyed, because the removal
        // goes through the stored manager.
        refRaycastManager.DestinationCircle.Remove(this);
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace MTAssets.EasyMeshCombiner
{
    /// <summary>
    /// Used to make easy communication between main window and scripts.
    /// </summary>
    [AddComponentMenu("")]
    public class MTAssetsEditorUi : MonoBehaviour
    {
    }
}

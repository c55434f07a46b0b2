/*
 * A waypoint marker that DrawingPathManager spawns at a character's state destination. Hovering
 * switches its emissive colour between Active and Unactive. A left click on its own collider
 * cancels the matching state, and a right click opens the action menu, both through the manager.
 * Click handlers are attached in OnEnable and detached in OnDestroy.
 */
using EasyButtons;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class PathFindingPointControll : MonoBehaviour
{
    public SkinnedMeshRenderer _meshRenderer;
    public SkinnedMeshRenderer packDorsal;

    public Color Active;
    public Color Unactive;

    public Animator _refAnimator;
    public ControllerChar _refControllerChar;

    private void OnMouseEnter()
    {
        HighLight(true);
    }
    private void OnMouseExit()
    {
        HighLight(false);
    }

    private void OnEnable()
    {
        InputManager.Access.OnLeftClick += OnLeftClick;
        InputManager.Access.OnRightClick += OnRightClick;
    }

    private void OnDestroy()
    {
        InputManager.Access.OnLeftClick -= OnLeftClick;
        InputManager.Access.OnRightClick -= OnRightClick;
    }

    private void OnRightClick(RaycastHit clickCollision, bool mouseOnUI)
    {
        // Every marker receives every click, so each one compares the hit collider with its own
        // object.
        if (clickCollision.collider.gameObject == gameObject)
        {
            DrawingPathManager.Access.OpenActionMenu(this, _refControllerChar);
        }
    }

    private void OnLeftClick(RaycastHit clickCollision, bool mouseOnUI)
    {
        if (clickCollision.collider.gameObject == gameObject)
        {
            DrawingPathManager.Access.CancelState(this);
        }
    }

    private void HighLight(bool value)
    {
        foreach (var item in _meshRenderer.materials)
        {
            // The same ×80 scaling is applied to the pack material below, so both glow alike.
            item.SetColor("_EmissiveColor", (value ? Active : Unactive) * 80);
        }
        packDorsal.material.SetColor("_EmissiveColor", (value ? Active : Unactive) * 80);
    }

    public void RandomAnimation()
    {

        _refAnimator.CrossFade("Moon Run RM point de passage", 0);
        _refAnimator.Play("Moon Run RM point de passage", 0, animationTimeFromX());
        // A speed of 0 freezes the animation at the chosen time, giving each marker a fixed pose.
        _refAnimator.speed = 0;

    }

    [Button]
    public float animationTimeFromX()
    {
        // The fractional part of x, truncated to one decimal, becomes the normalized time. For
        // example, x = 3.47 gives 0.47, then 4.7, then 4, then 0.4. For negative x, -2.3 gives
        // 0.7, so the result always lies between 0 and 0.9.
        return Mathf.Floor((transform.position.x - Mathf.Floor(transform.position.x)) * 10) / 10;
    }

}

/*
 * Keeps a UI marker at the screen edge that points toward a world position given by a delegate,
 * and by default hides it while that position is on screen. Initialize stores the delegates and
 * caches the child transforms and starting colours. Update then runs every frame and in this
 * order: it recolours the background, asks the parent manager to destroy the marker, shows or
 * hides the children, clamps the marker inside the screen margin and rotates it toward the target.
 * The pointer handlers switch to a hover palette and restore the cached colours, and a click runs
 * the stored callback. Initialize must run before the first Update, because Update calls _target
 * unconditionally.
 */
using UnityEngine;
using System;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MimeRia.Camera;

public class BorderIcone : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RectTransform BackgroundRectTrans;
    public RectTransform symbolRecTrans;
    public Image Symbol;
    public Image Background;

    public Image Contour1;
    public Image Contour2;

    /// <summary>
    /// Pixel margin kept between the marker and every screen edge when its position is clamped.
    /// </summary>
    [SerializeField] public float deltaBorder = 125;

    private Func<Vector3> _target;
    private Func<bool> _autoDestroy;
    private Func<bool> _displayIcon;
    private Func<Color> _jaugeColor;
    private Action _onClick;
    private List<Transform> childs;
    private bool _hideWhenTargetVisible;

    private Color _contourColor;
    private Color _backgroundColor;

    public void Initialize(Func<Vector3> target, Sprite symbol, Func<Color> jaugeColor = null, Func<bool> autoDestroy = null, Func<bool> displayIcon = null, Action onClick = null, bool centerOnClick = false, bool hideWhenTargetVisible = true)
    {
        _target = target;
        Symbol.sprite = symbol;
        _autoDestroy = autoDestroy;
        _onClick = onClick;
        // The centring lambda is chained with += after any caller callback, so on click the
        // caller's action runs first. It calls target() again at click time, so it centres on the
        // target's current position.
        if (centerOnClick) { _onClick += () => { Singleton<CameraController>.Access.CenterCamera(target()); }; }
        // Excludes the root so that hiding toggles only descendants; deactivating this GameObject
        // would stop Update, and the marker could then never reappear.
        childs = GetComponentsInChildren<Transform>().Where((t) => t != transform).ToList();
        _hideWhenTargetVisible = hideWhenTargetVisible;

        // Only Contour1's colour is cached, and pointer exit restores it to both contours.
        _contourColor = Contour1.color;
        _backgroundColor = Background.color;

        _displayIcon = displayIcon;
        _jaugeColor = jaugeColor;
    }

    [EasyButtons.Button]
    public void TriggerAlert()
    {
        // The inner tween goes to red and back (two yoyo loops of 0.3 s), and the sequence repeats
        // that three times with an alarm sound on each step. SetUpdate(true) uses unscaled time,
        // so the flash still plays when timeScale is 0.
        DOTween.Sequence()
            .Append(
                Symbol.DOColor(EquilibrageManager.GetColor(COLOR.ROUGE_FLUO), 0.300f).SetLoops(2,LoopType.Yoyo).SetEase(Ease.InOutSine)
                ).SetLoops(3, LoopType.Yoyo).SetEase(Ease.InOutSine).OnStepComplete(() => FMODUnity.RuntimeManager.PlayOneShot("event:/UI/V2/AlarmDanger")).SetUpdate(true).SetAutoKill().Play();
    }

    void Update()
    {
        if(_jaugeColor != null)
        {
            Background.color = _jaugeColor();
        }
        // Returns at once after DestroyIcone, so the rest of this frame never works on an icon
        // that is being destroyed.
        if (_autoDestroy != null && _autoDestroy())
        {
            GetComponentInParent<BorderIconesManager>().DestroyIcone(this);
            return;
        }

        // Viewport x and y run from 0 to 1 across the screen, and z is the depth in front of the
        // camera. This is used for the visibility test and for placement; the screen-pixel point
        // is used only to aim the arrow.
        Vector3 posSceen = Camera.main.WorldToViewportPoint(_target());
        Vector3 posScreenCenter = Camera.main.WorldToScreenPoint(_target());

        // Uses strict bounds, so a target exactly on a screen edge counts as off screen.
        bool targetInScreen = posSceen.z > 0 && posSceen.x > 0 && posSceen.x < 1 && posSceen.y > 0 && posSceen.y < 1;

        // When displayIcon returns false, the marker hides wherever the target is.
        if ((_displayIcon != null && !_displayIcon()) || (_hideWhenTargetVisible && targetInScreen))
        {
            childs.ForEach(t => t.gameObject.SetActive(false));
            return;
        }
        else
        {
            childs.ForEach(t => t.gameObject.SetActive(true));
        }
        
        if (!targetInScreen)
        {
            // When the target is off screen, the code builds a point 1 unit in front of the
            // camera. It projects the direction to the target onto the camera plane and places a
            // proxy 0.75 units from that point, so the clamped marker lies along the on-screen
            // direction to the target.
            Vector3 cameraTarget = Camera.main.transform.position + Camera.main.transform.forward;

            Vector3 pOnPlane;

            Vector3 v = _target() - cameraTarget;
            v = Vector3.ProjectOnPlane(v.normalized * .1f, Camera.main.transform.forward);
            pOnPlane = v.normalized;

            posSceen = Camera.main.WorldToViewportPoint(cameraTarget + pOnPlane * 0.75f);
            posScreenCenter = Camera.main.WorldToScreenPoint(cameraTarget + pOnPlane * 0.75f);
        }

        //==::Set position UI elements::==
        BackgroundRectTrans.transform.position = new Vector3(Mathf.Clamp(MathF.Sign(posSceen.z) * posSceen.x * Camera.main.pixelRect.xMax, deltaBorder, Camera.main.pixelRect.xMax - deltaBorder), Mathf.Clamp(MathF.Sign(posSceen.z) * posSceen.y * Camera.main.pixelRect.yMax, deltaBorder, Camera.main.pixelRect.yMax - deltaBorder), 0);

        // Orientation flèche => Attention éset toujours en ZXY
        Vector3 v2 = posScreenCenter - BackgroundRectTrans.transform.position;
        // Gives the angle from screen-up in degrees, negated to match Unity's counter-clockwise Z
        // rotation. For example, a target to the right, v2 = (1, 0), gives -90°, which turns the
        // arrow clockwise to point right.
        float angle = -Mathf.Atan2(v2.x, v2.y) * (180 / Mathf.PI);
        BackgroundRectTrans.transform.rotation = Quaternion.Euler(0, 0, angle);
        // Counter-rotates the symbol so it stays upright while the background turns.
        symbolRecTrans.transform.localRotation = Quaternion.Euler(0, 0, -angle);
    }

        /// <summary>
        /// Runs the action on this icon and returns it, so a caller can configure the icon in the
        /// same expression as NewIcone.
        /// </summary>
        public BorderIcone Do(Action<BorderIcone> action)
        {
            action(this);
            return this;
        }

    public void OnPointerClick(PointerEventData eventData)
    {
        _onClick?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Symbol.color = Color.black;
        // The hover palette is black with a fixed yellow background, and it overrides the gauge
        // colour until the next Update reapplies it.
        Background.color = new Color(1,0.93333334f,0);
        Contour1.color = Color.black;
        Contour2.color = Color.black;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Symbol.color = Color.white;
        // Restores the gauge colour when there is one; otherwise it restores the background colour
        // cached in Initialize.
        Background.color = _jaugeColor != null ? _jaugeColor(): _backgroundColor;
        Contour1.color = _contourColor;
        Contour2.color = _contourColor;
    }
}

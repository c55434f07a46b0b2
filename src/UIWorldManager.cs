/*
 * Spawns world-space icons from three prefabs and initializes their UI_IconeWorld components. The
 * three factory methods differ only in the prefab, whether the tooltip and click callback are
 * passed on, and the fill method and final flag given to Initialize. Each one returns the new icon
 * to the caller.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;


public class UIWorldManager : Singleton<UIWorldManager>
{
    public GameObject PrefabDangerScene;
    public GameObject PrefabEventTerrain;
    public GameObject PrefabAction;

    public UI_IconeWorld NewIconDanger(Transform target, Sprite symbol, Vector3 offset, System.Func<float> Jauge = null,
        System.Func<bool> destroyCondition = null, LocalizedString tooltips = null,
        UnityEngine.Events.UnityAction<UI_IconeWorld> onDestroy = null, UnityEngine.Events.UnityAction onClick = null,
        bool refreshTransform = false)
    {
        // Parenting to this manager's transform places every icon under it in the hierarchy.
        UI_IconeWorld script = Instantiate(PrefabDangerScene, transform).GetComponent<UI_IconeWorld>();
        // When no destroy condition is given, the condition becomes true once the gauge exceeds 1
        // (1.01 yes, 1.0 no), and it is never true if there is no gauge either. Null is passed in
        // the tooltip position.
        script.Initialize(target, symbol, offset, null, Jauge, destroyCondition ?? (Jauge == null ? (Func<bool>)(() => false) : (() => Jauge() > 1)),
            onDestroy, onClick, UnityEngine.UI.Image.FillMethod.Vertical, false);
        return script;
    }
    public UI_IconeWorld NewIconEventTerrain(Transform target, Sprite symbol, Vector3 offset, System.Func<float> Jauge = null,
        System.Func<bool> destroyCondition = null, LocalizedString tooltips = null,
        UnityEngine.Events.UnityAction<UI_IconeWorld> onDestroy = null, UnityEngine.Events.UnityAction onClick = null,
        bool refreshTransform = false)
    {
        UI_IconeWorld script = Instantiate(PrefabEventTerrain, transform).GetComponent<UI_IconeWorld>();
        // Same defaults as the danger icon, but the tooltip is passed on.
        script.Initialize(target, symbol, offset, tooltips, Jauge, destroyCondition ?? (Jauge == null ? (Func<bool>)(() => false) : (() => Jauge() > 1)),
            onDestroy, onClick, UnityEngine.UI.Image.FillMethod.Vertical, false);
        return script;
    }

    public UI_IconeWorld NewIconAction(Transform target, Sprite symbol, Vector3 offset, System.Func<float> Jauge = null,
        System.Func<bool> destroyCondition = null, LocalizedString tooltips = null,
        UnityEngine.Events.UnityAction<UI_IconeWorld> onDestroy = null, UnityEngine.Events.UnityAction onClick = null,
        bool refreshTransform = false)
    {
        UI_IconeWorld script = Instantiate(PrefabAction, transform).GetComponent<UI_IconeWorld>();
        // Action icons use a radial 360 fill and pass true as the last argument, where the other
        // icon types pass false; null is passed for the click callback.
        script.Initialize(target, symbol, offset, tooltips, Jauge, destroyCondition ?? (Jauge == null ? (Func<bool>)(() => false) : (() => Jauge() > 1)),
            onDestroy, null, UnityEngine.UI.Image.FillMethod.Radial360, true);
        return script;
    }
}

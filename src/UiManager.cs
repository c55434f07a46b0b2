/*
 * Scene-wide UI helper singleton. It owns the single radial action menu and runs the blink
 * animations that draw attention to HUD elements. OpenActionMenu always tears down the previous
 * menu before creating a new one, so only one menu reference is tracked. All blinks go through
 * StartAnim, which returns the tween so callers can keep or kill it.
 */
using EasyButtons;
using FMODUnity;
using MimeRia.Camera;
using MimeRia.Clock;
using System.Collections.Generic;
using MimeRia.Character;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.Localization;
using System.Linq;
using MimeRia.Seism;

public class UiManager : Singleton<UiManager>
{
    public GameObject DangerScenePrefab;
    public GameObject SceneIconeMaster;
    public GameObject ActionDirPrefab;
    /// <summary>
    /// The most recently opened action menu. It is not cleared on destroy, so it can point to a
    /// menu that is being torn down.
    /// </summary>
    private UI_ActionDirController _refActionDir;

    public Image Skills;
    public Image Protocol;
    public Image IA;
    public List<UI_ressourceDisplay> Ressources;

    public void OpenActionMenu(ControllerInteractable interactable, Func<Vector3> overridePosition = null, Func<bool> autoKillCondition = null)
    {
        // The old menu's teardown runs as a coroutine on this manager. It can still be finishing
        // while the new menu is built.
        DestroyActionMenu();
        _refActionDir = Instantiate(ActionDirPrefab,transform).GetComponent<UI_ActionDirController>();
        _refActionDir.transform.SetAsFirstSibling();
        _refActionDir.Initialize(interactable, overridePosition, autoKillCondition);
        // After Initialize, the menu is moved to sibling index 1, so it draws just above this
        // object's first child.
        _refActionDir.transform.SetSiblingIndex(1);
    }

    public void DestroyActionMenu()
    {
        if (_refActionDir != null) StartCoroutine(_refActionDir.DestroyGameObject());
    }

    [Button]
    public void StartBlinkIA(int loop)
    {
        // Each blink ends in a different color: IA ends opaque white, while Protocol and Skills
        // end in transparent white.
        StartAnim(IA, loop, new Color(1, 1, 1, 1));
    }

    [Button]
    public void StartBlinkProtocol(int loop)
    {
        StartAnim(Protocol, loop, new Color(1, 1, 1, 0));
    }

    [Button]
    public void StartBlinkSkills(int loop)
    {
        StartAnim(Skills, loop, new Color(1, 1, 1, 0));
    }

    public void StartBlinkRessources(List<RESSOURCES> ressources, int loop)
    {
        // Only displays whose Type is in the given list blink. Each one's background ends on the
        // anthracite color.
        Ressources.Where(r => ressources.Contains(r.Type)).Select(r => r.Background).ForEach(e =>
        {
            StartAnim(e, loop, EquilibrageManager.GetColor(COLOR.ANTHRACITE));
        });
    }

    public Tween StartAnim(Image i, int loop, Color endColor)
    {
        // One cycle lasts 1 s: fade to a translucent yellow, then back to anthracite. It repeats
        // `loop` times on unscaled time, and only then does OnComplete apply endColor. With a loop
        // of −1 the sequence never completes, so endColor is never applied.
        var sequence = DOTween.Sequence().SetUpdate(true)
            .Append(i.DOColor(new Color(1f, 0.93f, 0, 0.4f), 0.5f).SetEase(Ease.InQuad))
            .Append(i.DOColor(EquilibrageManager.GetColor(COLOR.ANTHRACITE), 0.5f).SetEase(Ease.OutQuad))
            .OnComplete(() =>
            {
                i.color = endColor;
            }).SetLoops(loop);
        return sequence.Play();
    }
}

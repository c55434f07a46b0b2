/*
 * Manages the row of world icons above one character's head. One kind is an action icon that shows
 * the current action's gauge; the other is danger icons created on request with their own gauge
 * function. Icons come from UIWorldManager and are tracked in headUIs. Each icon calls
 * RemoveHeadUI when its own close condition holds, and every addition spreads the row out again by
 * adjusting pivots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QFSW.QC;
using DG.Tweening;
using UnityEngine.Events;
using System;
using MimeRia.Camera;
using EasyButtons;

namespace MimeRia.Character
{
    public class ListenerCharHeadUI : MonoBehaviour
    {
        public ControllerChar RefChar;
        public Transform UIParent;
        public Transform HeadIconePosition;
        public GameObject PrefabHeadUI;
        public GameObject PrefabIconDangerUI;
        private List<UI_IconeWorld> headUIs = new List<UI_IconeWorld>();

        void Start()
        {
            RefChar.ActionIndex.RegisterEvent(OnActionChange);
            // Besides reacting to action changes, it also refreshes through
            // InstructionWithDelayXtimes(1, 5, ...), passing -1 as the old index.
            this.InstructionWithDelayXtimes(1, 5, () =>
            {
                OnActionChange(RefChar.ActionIndex.Value, -1);
            });
        }

        void OnDestroy()
        {
            RefChar.ActionIndex.UnRegisterEvent(OnActionChange);
        }

        public void OnActionChange(int newActionIndex, int oldActionIndex)
        {
            RefreshHeadUI();
        }

        public void RefreshHeadUI()
        {
            // Only icons flagged ActionIcon are dropped, so danger icons survive a refresh;
            // FindAll copies the matches first, so removing them does not disturb the iteration.
            headUIs.FindAll(icon => icon.ActionIcon).ForEach(icon => RemoveHeadUI(icon));

            if (!RefChar.IsThereAState)
                return;

            // A JaugeParameter of -1 means the action has no gauge to show, so no icon is created.
            if (RefChar.CurrentAction.JaugeParameter() != -1)
                NewActionIcon();
        }

        [Button]
        public void NewActionIcon()
        {
            // Fill is JaugeParameter / 100, e.g. 40 gives 0.4; the icon closes once the character
            // dies or the action's gauge becomes -1.
            UI_IconeWorld _headUI = Singleton<UIWorldManager>.Access.NewIconAction(HeadIconePosition, RefChar.CurrentAction.Symbol, Vector3.zero, () => RefChar.CurrentAction.JaugeParameter() / 100f, () => { return !RefChar.CharacterIsAlive.Value || RefChar.CurrentAction.JaugeParameter() == -1; },
             onDestroy: RemoveHeadUI);

            headUIs.Add(_headUI);

            RefreshPosition();
        }

        public UI_IconeWorld NewDangerIcon(Func<float> jauge, Sprite symbol)
        {
            // The icon closes when its gauge reaches 1. A border triangle follows the head
            // position and copies the icon's background colour; it ends once the icon becomes
            // null, and it raises an alert when created.
            UI_IconeWorld _headUI = Singleton<UIWorldManager>.Access.NewIconDanger(HeadIconePosition, symbol, Vector3.zero, jauge, () => { return jauge() >= 1; }, onDestroy: RemoveHeadUI);

            Singleton<BorderIconesManager>.Access.NewIcone(BorderIconesManager.PrefabIcon.TRIANGLE, () => HeadIconePosition.position, symbol, () => _headUI.GetBackgroundColor(), () => _headUI == null).TriggerAlert();

            headUIs.Add(_headUI);

            RefreshPosition();
            return _headUI;
        }

        public void RefreshPosition()
        {
            for (int i = 0; i < headUIs.Count; i++)
            {
                // Pivot x for icon i is i + 1 - Count/2; with 2 icons that gives 0 and 1, so the
                // icons sit side by side. With 3 icons it gives -0.5, 0.5 and 1.5.
                headUIs[i].GetComponent<RectTransform>().pivot = new Vector2(-(headUIs.Count * 0.5f) + i + 1, 0.5f);
            }
        }

        public void RemoveHeadUI(UI_IconeWorld gm)
        {
            headUIs.Remove(gm);
            Destroy(gm.gameObject);
        }

        public void RemoveHeadUIbySymbolName(string name)
        {
            // Matching uses the symbol's main texture name and removes only the first match; when
            // nothing matches, the requested name and every current name are logged as errors.
            if (!headUIs.Exists(h => h.Symbol.mainTexture.name == name))
            {
                Debug.LogError(name + " not exist in list :");
                headUIs.ForEach(h => Debug.LogError(h.Symbol.mainTexture.name));
                return;
            }
            var find = headUIs.Find(s => s.Symbol.mainTexture.name == name);
            headUIs.Remove(find);
            Destroy(find.gameObject);
        }
    }
}

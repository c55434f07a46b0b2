/*
 * Feeds one character's current action into a single UI_IconeCharAction, showing it whenever the
 * action index changes and clearing it when the character dies. A refresh also runs at Start and
 * again at 0.1, 0.5 and 1 seconds, and does nothing while the character has no state.
 */
using UnityEngine;

namespace MimeRia.Character
{
    public class ListenerCharUI : MonoBehaviour
    {
        public ControllerChar RefChar;
        public Transform UIParent;
        public UI_IconeCharAction PrefabHeadUI;

        private GameObject _headUI;
        void Start()
        {
            RefChar.ActionIndex.RegisterEvent(OnActionChange);
            RefChar.characterDie += OnCharacterDie;
            OnActionChange(0, 0);
            Invoke(nameof(RefreshHeadUI), 0.1f);
            Invoke(nameof(RefreshHeadUI), 0.5f);
            Invoke(nameof(RefreshHeadUI), 1f);
        }

        void OnDestroy()
        {
            RefChar.ActionIndex.UnRegisterEvent(OnActionChange);
            RefChar.characterDie -= OnCharacterDie;
        }

        public void OnActionChange(int newActionIndex, int oldActionIndex)
        {
            RefreshHeadUI();
        }

        public void RefreshHeadUI()
        {
            if (!RefChar.IsThereAState)
                return;

            ActivateHeadUI(true);
        }

        public void ActivateHeadUI(bool value)
        {
            // Passing false hands null instead of the current action.
            PrefabHeadUI.Initialize(value ? RefChar.CurrentAction : null, value);
        }

        public void OnCharacterDie()
        {
            ActivateHeadUI(false);
        }
    }
}

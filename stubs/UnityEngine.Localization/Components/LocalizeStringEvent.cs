// Stand-in for Unity Localization's UnityEngine.Localization.Components.LocalizeStringEvent: the
// component that a scene puts beside a text to show a string table entry. While enabled it hands
// the entry's text to OnUpdateString, at once and again each time the selected locale changes.
using UnityEngine.Events;

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField] private LocalizedString m_StringReference = new LocalizedString();
        [SerializeField] private UnityEvent<string> m_UpdateString = new UnityEvent<string>();

        public LocalizedString StringReference
        {
            get { return m_StringReference; }
            set
            {
                ClearChangeHandler();
                m_StringReference = value;
                if (isActiveAndEnabled)
                {
                    RegisterChangeHandler();
                }
            }
        }

        public UnityEvent<string> OnUpdateString
        {
            get { return m_UpdateString; }
        }

        private void OnEnable()
        {
            RegisterChangeHandler();
        }

        private void OnDisable()
        {
            ClearChangeHandler();
        }

        private void RegisterChangeHandler()
        {
            if (m_StringReference != null && !m_StringReference.IsEmpty)
            {
                m_StringReference.StringChanged += UpdateString;
            }
        }

        private void ClearChangeHandler()
        {
            if (m_StringReference != null)
            {
                m_StringReference.StringChanged -= UpdateString;
            }
        }

        private void UpdateString(string value)
        {
            m_UpdateString.Invoke(value);
        }
    }
}

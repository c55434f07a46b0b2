/*
 * Extends Unity's Toggle with colour swaps for its background and label. A value-change listener
 * added in Start sets the on or off colours, and UpdateUI applies the same colours on request.
 * While the toggle is off, hovering swaps the background to Hover and leaving restores the colour
 * saved on entry.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ToggleButtonsEquipment : Toggle
{
    [SerializeField]
    public Color BackgroundOn = UtilityClass.HexColor(255,238,0,255);
    [SerializeField]
    public Color BackgroundOff = UtilityClass.HexColor(19,19,19,255);

    [SerializeField]
    public Color TextOn = UtilityClass.HexColor(19,19,19,255);
    [SerializeField]
    public Color TextOff = UtilityClass.HexColor(255,238,0,255);

    [SerializeField]
    public Color Hover = UtilityClass.HexColor(50,50,50,255);


    [SerializeField] 
    public Image Background = null;
    [SerializeField] 
    public TextMeshProUGUI Text = null;

    /// <summary>
    /// Background colour saved on pointer enter, so pointer exit can restore it.
    /// </summary>
    private Color BaseColor;


    protected override void Start()
        {
            base.Start();
            onValueChanged.AddListener((bool b) =>
            {
                OnValueChange(b);
            });
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // RemoveAllListeners also removes any runtime listeners that other code added to
            // onValueChanged, not only the one added in Start.
            onValueChanged.RemoveAllListeners();
        }
        private void OnValueChange(bool isOn)
        {
            if(Background != null)
            Background.color = isOn ? BackgroundOn : BackgroundOff;
		if(Text != null)
            Text.color = isOn ? TextOn : TextOff;
        }

        /// <summary>
        /// Unlike OnValueChange, this has no null checks, so both Background and Text must be
        /// assigned.
        /// </summary>
        public void UpdateUI(bool isOn)
        {
            Background.color = isOn ? BackgroundOn : BackgroundOff;
            Text.color = isOn ? TextOn : TextOff;
        }

        /// <summary>
        /// Does not call the base Selectable handler, so Toggle's own hover transition is replaced
        /// here. Hover applies only while the toggle is off.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if(!isOn && Background != null)
            {
                BaseColor = Background.color;
                Background.color = Hover;
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if(!isOn && Background != null)
            {
                Background.color = BaseColor;
            }
        }
}

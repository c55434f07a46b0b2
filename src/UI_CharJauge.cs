/*
 * Shows one vital gauge of a character in the HUD, with its fill, percentage text, a preview fill,
 * a trend arrow, threshold markers and a tooltip. Start binds to the character's jauge, subscribes
 * Refresh to its value event and reads the alert and danger thresholds from EquilibrageManager.
 * Each Refresh redraws the bar and, only when the value moves into another danger category,
 * recolours the shared portrait, pulses the border and may trigger a voice line and an alert
 * sound. A once-a-second poll sets the arrow back to flat when the fill has stopped moving. The
 * ToolTipsUI base decides when ActiveLevel1 and ActiveLevel2 build the tooltip on the inherited
 * infobulle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EasyButtons;
using FMODUnity;
using UnityEngine.Localization.SmartFormat;
using MELRONIA;
using TMPro;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class UI_CharJauge : ToolTipsUI
{
    public Color PortraitCharacterColor;
    public UI_IconeCharSelection RefIconeSelection;
    public Image Background;
    public Image Jauge;
    public Image JaugeTo;
    public JAUGE JaugeType;
    public TextMeshProUGUI text;
    /// <summary>
    /// Last fill amount sampled by RefreshValues. Refresh has a parameter with the same name, so
    /// inside Refresh that name means the parameter and not this field.
    /// </summary>
    private float oldvalue;
    public Image SymbolJauge;
    public Image IconInflation;
    public Image Portrait;
    public Image PortraitCharacter;
    public Image PortraitBorder;
    private Color portraitColor;
    private Color portraitBorderColor;
    private Image border;

    private Color borderColor;
    public Transform InstanciatePointPalierPrefab;
    public GameObject PalierPrefab;
    public Sprite Up;
    public Sprite DoubleUp;
    public Sprite Down;
    public Sprite DoubleDown;
    public Sprite Flat;
    private Sequence sequence;
    private List<float> Inflation = new List<float>();
    private Tween _tweenAnimation;
    private float _alertTreshold;
    private float _dangerTreshold;
    /// <summary>
    /// Set in Start. CurrentDangerCategory and the preview in Refresh read it, so neither may run
    /// before Start.
    /// </summary>
    private CharacterJauge.CharJauge _refJauge;

    /// <summary>
    /// The value is printed with no decimals, so 72.6 becomes "73".
    /// </summary>
    public string JaugeInPercent => RefIconeSelection.RefChar.GetJauge(JaugeType).Jauge.Value.ToString("F0");

    public string JaugeLoca => RefIconeSelection.RefChar.GetJauge(JaugeType).JaugeName;


    int CurrentDangerCategory() => DangerCategory(_refJauge.Jauge.Value);

    /// <summary>
    /// Maps a value to 2 (danger), 1 (alert) or 0 (fine). With a danger threshold of 20 and an
    /// alert threshold of 40, 15 gives 2, 30 gives 1 and 50 gives 0. A value equal to a threshold
    /// falls into the milder category.
    /// </summary>
    int DangerCategory(float value)
    {
        if (value < _dangerTreshold) return 2;
        return value < _alertTreshold ? 1 : 0;
    }

    protected override void Start()
    {
        base.Start();
        _refJauge = RefIconeSelection.RefChar.GetJauge(JaugeType);
        _refJauge.Jauge.RegisterEvent(Refresh);
        // This first RefreshEvent runs before the thresholds are read below. While both thresholds
        // are still 0, every non-negative value counts as category 0.
        _refJauge.Jauge.RefreshEvent();
        _refJauge.OnCapageChanged += RefreshJaugeCapage;

        portraitColor = Portrait.color;
        portraitBorderColor = PortraitBorder.color;
        
        // The first child's Image is the border that NewAnimation pulses. Its colour is saved here
        // so case 0 of Refresh can put it back.
        border = transform.GetChild(0).GetComponent<Image>();
        borderColor = border.color;
        
        
        InstantiateAllPalierPoints();
        
        
        InvokeRepeating(nameof(RefreshValues), 1, 1);
        StartCoroutine(InitialDelay());
        
        // The keys are built from the enum name, so each JAUGE value needs its own DANGER and
        // ALERT entries in the balancing data.
        _dangerTreshold = Singleton<EquilibrageManager>.Access.GetValue<float>(Smart.Format("JAUGE_{}_DANGER_TRESHOLD", JaugeType.ToString()));
        _alertTreshold = Singleton<EquilibrageManager>.Access.GetValue<float>(Smart.Format("JAUGE_{}_ALERT_TRESHOLD", JaugeType.ToString()));
        
        // Once the thresholds are loaded, this delayed Refresh checks the current value again so
        // the danger colours match it.
        this.InstructionWithDelay(10, () =>
        {
            Refresh(_refJauge.Jauge.Value);
        });
    }

    void RefreshValues()
    {
        // If the fill has not changed since the last sample one second ago, the arrow is reset to
        // a flat white icon. Refresh sets it again on the next change.
        if (oldvalue == Jauge.fillAmount)
        {
            IconInflation.sprite = Flat;
            IconInflation.color = Color.white;
        }

        oldvalue = Jauge.fillAmount;
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public override void ActiveLevel1()
    {
        Level1();
        base.ActiveLevel1();
    }

    public override void ActiveLevel2()
    {
        // Only the mental health gauge has a second tooltip level. Other gauges do nothing here
        // and do not call the base method.
        if (JaugeType == JAUGE.MENTAL_HEALTH)
            MentalHealthLevel2();
    }

    private void ClearInflation()
    {
        Inflation.Clear();
    }

    public void RefreshJaugeCapage(float value)
    {
        // The capacity comes in on a 0–100 scale and the background fill shows it as a ceiling
        // behind the bar. For example, 80 gives 0.8.
        Background.fillAmount = value / 100;
    }
    

    public void Level1()
    {
        infobulle.ClearInfobulle();
        infobulle.GetComponent<VerticalLayoutGroup>().spacing = 0;
        
        infobulle.AddVerticalSpace(5);
        //STATE, VALUE
        infobulle.AddNewLine(Color.white); //STATE, VALUE
        //Symbole Jauge, NAME capacity
        infobulle.AddNewImage(SymbolJauge.sprite, Color.white, 40, 40);
        infobulle.AddHorizontalSpace(3);
        infobulle
            .AddCstShortText(() => JaugeLoca, 
                InfoBulleV2.FontType.GilroyBold, () => Color.white, true, false, false, false, false, 24);

        infobulle.AddVerticalSpace(8);

        // The lines below capture this jauge in delegates, so the state and percentage are read
        // again whenever the tooltip evaluates them.
        var jauge = RefIconeSelection.RefChar.GetJauge(JaugeType);

        //STATE, VALUE from CapacityValue
        infobulle.AddLongText(() => $"{UtilityClass.Translate(new LocalizedString("MainUI","VITAL_STATE"))}: " +
                                    $"<color=#{ColorUtility.ToHtmlStringRGBA(jauge.CurrentPalier.Color)}>" +
                                    $"{UtilityClass.Translate(jauge.CurrentPalier.Text)} ({JaugeInPercent}%)</color>",
            Color.white, true, 410, false, false, false, 21.5f);

        //Liste of statistic
        jauge.CurrentBuffsJauges.ForEach(b =>
        {
            // Buffs with a value of zero get no line in the tooltip.
            if (b.Value != 0)
            {
                infobulle.AddLongText(() => $"<color=#{ColorUtility.ToHtmlStringRGBA(b.Color)}>{b.Value.ToString()}%</color> {UtilityClass.Translate(b.Text)}",
                    Color.white, true, 410, false, false, false, 21.5f);
            }
        });
    }

    public void MentalHealthLevel2()
    {
        // Level 2 first rebuilds all of Level 1 and then adds the recent-change section below it.
        Level1();
        infobulle.AddVerticalSpace(10);
        infobulle.AddYellowSeparator();
        infobulle.AddVerticalSpace(10);
        infobulle.AddNewLine(Color.white).AddCstShortText(() => LocalizationManager.Translate("MainUI", "TOOLTIPS_MENTAL_HEALTH_RECENT_CHANGE"),
            InfoBulleV2.FontType.GilroyBold, () => Color.yellow, false, false, false, false, false, 21.5f);
        infobulle.ToggleBubble(true);
        
        // Takes the last five log entries and reverses them, so the newest entry is shown first.
        foreach (var log in GetComponentInParent<UI_IconeCharSelection>().RefChar.MentalHealthLog.TakeLast(5).Reverse())
        {
            // Each entry has the form "value|key". For "-3.6|K" the value rounds to -4 and is
            // shown in red. For "2.2|K" it shows "+2" in green. A value of 0 shows "+0" but is
            // coloured red, because only values above zero get green.
            var val = Mathf.RoundToInt(float.Parse(log.Split('|')[0]));
            var logValueStr = val < 0 ? $"{val}" : $"+{val}";
            var logMessage = LocalizationManager.Translate("LogMentalHealth", log.Split('|')[1]);
            infobulle.AddNewLine(Color.white).AddCstShortText(() => logValueStr, InfoBulleV2.FontType.TitiliumRegular, val > 0 ? () => Color.green : () => Color.red); //STATE, VALUE
            infobulle.AddCstShortText(() => logMessage, InfoBulleV2.FontType.TitiliumRegular, () => Color.white);
            infobulle.AddVerticalSpace(-5);
        }
        
        infobulle.AddVerticalSpace(5);
        infobulle.ToggleBubble(true);
        
    }

    private void InstantiateAllPalierPoints()
    {
        // Places one marker on the bar for each threshold level (palier) of the jauge.
        var jaugePaliers = RefIconeSelection.RefChar.GetJauge(JaugeType).PalierJauge;

        for (var i = 0; i < jaugePaliers.Count; i++)
        {
            var val = jaugePaliers[i];

            var maxValue = (Jauge.transform.localPosition.x + Jauge.rectTransform.rect.width);
            var minValue = Jauge.transform.localPosition.x;
            var value = ((val.Value / 100) * maxValue);


            var point = Instantiate(PalierPrefab, InstanciatePointPalierPrefab).transform;
            // For a bar with localPosition.x = 0 and width 200, a level of 50 gives value 100, so
            // x = 0 - 100 + 100 = 0, the centre. A level of 0 gives -100, the left edge, and 100
            // gives 100, the right edge.
            point.localPosition = new Vector3(
                Mathf.Round(minValue - Jauge.gameObject.GetComponent<RectTransform>().rect.width / 2 + value),
                Jauge.transform.localPosition.y, Jauge.transform.localPosition.z);
        }
    }

    [Button]
    public void NewAnimation(float speed)
    {
        // Kills any running pulse before starting a new one, so two loops never fight over the
        // border colour.
        if (_tweenAnimation != null)
        {
            _tweenAnimation.Kill();
            _tweenAnimation = null;
        }

        _tweenAnimation = border.DOColor(Color.white, speed);
        _tweenAnimation = border.DOColor(Color.red, speed / 2);
        // The handle kept here is the red tween. It yoyos forever on unscaled time until case 0 of
        // Refresh kills it.
        _tweenAnimation.SetUpdate(true).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        _tweenAnimation.Play();
    }

    private double InflationRate()
    {
        var hp = Inflation[Inflation.Count - 1] - Inflation[0];
        return (hp / Inflation[Inflation.Count - 1]) * 100;
    }
    
    public void Refresh(float newValue, float oldvalue = 0)
    {
        text.text = newValue.ToString("F0") + "%";
        
        // While the character has no states, only the text is updated.
        if (RefIconeSelection.RefChar.NumberOfStates == 0) return;
        
        Jauge.fillAmount = newValue / 100;

        var currentInflation = _refJauge.JaugePreview();

        if (currentInflation.GainJauge > 0)
        {
            // Starts the preview fill tween only if the gain is above 1, no sequence is still
            // active, and the preview is below the main fill and not already at the target.
            if (currentInflation.GainJauge > 1 && sequence?.IsActive() != true)
                if (JaugeTo.fillAmount != currentInflation.GainJauge / 100 && JaugeTo.fillAmount < Jauge.fillAmount)
                {
                    // SetUpdate(true) runs the tween on unscaled time. OnKill clears the reference
                    // so a later Refresh can start a new preview.
                    sequence = DOTween.Sequence().SetUpdate(true).SetAutoKill(true).OnKill(() =>
                    {
                        sequence = null;
                    }).Join(JaugeTo.DOFillAmount(currentInflation.GainJauge / 100, 1)).Play();
                }
            
            // A predicted gain takes priority for the arrow. The raw change between newValue and
            // oldvalue is used only when the preview gain is zero.
            IconInflation.sprite = currentInflation.NumberArrow == 1 ? Up : DoubleUp;
            IconInflation.color = Green;
        }
        else if (currentInflation.GainJauge < 0)
        {
            IconInflation.sprite = currentInflation.NumberArrow == 1 ? Down : DoubleDown;
            IconInflation.color = Red;
        }
        else if (newValue - oldvalue > 0)
        {
            IconInflation.sprite = Up;
            IconInflation.color = Green;
        }
        else if (newValue - oldvalue < 0)
        {
            IconInflation.sprite = Down;
            IconInflation.color = Red;
        }
        
        //retour en arrière
        if (currentInflation.GainJauge / 100 <= 0 && JaugeTo.fillAmount != 0)
        {
            // When no gain is predicted, the preview fill shrinks back to zero over one second.
            sequence = DOTween.Sequence().SetUpdate(true).SetAutoKill(true).OnKill(() =>
            {
                sequence = null;
            }).Join(JaugeTo.DOFillAmount(0, 1)).Play();
        }
        
        // Colours, voice lines and sounds change only when the value crosses into another danger
        // category, not on every tick.
        if (DangerCategory(newValue) == DangerCategory(oldvalue)) return;

        // Every gauge of this character shares one portrait. It is not reset while any sibling
        // gauge is still in danger.
        var canChange = !RefIconeSelection.UICharJauges.Exists(s => s.CurrentDangerCategory() == 2);
        
        switch (DangerCategory(newValue))
        {
            case 2:
                Portrait.color = Singleton<GlobalRef>.Access.ColorManager.SkillRedDark;
                PortraitBorder.color = Red;
                PortraitCharacter.color = PortraitCharacterColor;
                SymbolJauge.color = Red;
                NewAnimation(0.5f);
                

                // A voice line plays only when the value drops from alert into danger. It is
                // skipped while the current action's target index is 15 or 2, for mental health,
                // and for oxygen when the character carries an oxygen bottle.
                if (DangerCategory(oldvalue) == 1 && (RefIconeSelection.RefChar.CurrentAction.ActionTargetIndex != 15 && RefIconeSelection.RefChar.CurrentAction.ActionTargetIndex != 2) && JaugeType != JAUGE.MENTAL_HEALTH)
                {
                    if (JaugeType != JAUGE.OXYGEN || !RefIconeSelection.RefChar.Inventory.HaveItem(ITEM.OXYGEN_BOTTLE))
                    {
                        Singleton<Dialogues>.Access.PlayCharacter(RefIconeSelection.RefChar, GetEnumVoiceline(2, JaugeType, RefIconeSelection.RefChar));
                    }
                }
                
                this.InstructionWithDelayXtimes(1, 6, () =>
                {
                    RuntimeManager.PlayOneShot("event:/UI/HUD/Alert/Parameter");
                });

                break;
            case 1:
                
                // The border pulse started in case 2 is left running here. Only case 0 stops it.
                if (canChange && !RefIconeSelection.RefChar.HasCriticalBUff)
                {
                    Portrait.color = portraitColor;
                    PortraitBorder.color = portraitBorderColor;
                    PortraitCharacter.color = Color.white;
                }
                
                SymbolJauge.color = Red;
                
                // The same voice line rules as in case 2 apply, but the trigger here is dropping
                // from fine into alert.
                if (DangerCategory(oldvalue) == 0 && (RefIconeSelection.RefChar.CurrentAction.ActionTargetIndex != 15 && RefIconeSelection.RefChar.CurrentAction.ActionTargetIndex != 2) && JaugeType != JAUGE.MENTAL_HEALTH)
                {
                    if (JaugeType != JAUGE.OXYGEN || !RefIconeSelection.RefChar.Inventory.HaveItem(ITEM.OXYGEN_BOTTLE))
                    {
                        Singleton<Dialogues>.Access.PlayCharacter(RefIconeSelection.RefChar, GetEnumVoiceline(1, JaugeType, RefIconeSelection.RefChar));
                    }
                }
                
                break;
            case 0:
                _tweenAnimation.Kill();
                _tweenAnimation = null;
                
                if (canChange && !RefIconeSelection.RefChar.HasCriticalBUff)
                {
                    Portrait.color = portraitColor;
                    PortraitBorder.color = portraitBorderColor;
                    PortraitCharacter.color = Color.white;
                    border.color = borderColor;
                }
                
                SymbolJauge.color = Color.white;

                break;
        }
    }

    internal static IEnumerator InitialDelay()
    {
        yield return new WaitForSecondsRealtime(0.3f);
    }
    
    

    /// <summary>
    /// Level 1 picks the mild voice line and any other level picks the critical one. Gauge types
    /// not listed return RETURN_ERROR.
    /// </summary>
    private CHAR_KEYS GetEnumVoiceline(int level, JAUGE JaugeType, ControllerChar character)
    {
        switch (JaugeType)
        {
            case JAUGE.HUNGER:
                return level == 1 ? CHAR_KEYS.VITAL_HUNGRY : CHAR_KEYS.VITAL_CRITICAL_HUNGRY;
            case JAUGE.TIREDNESS:
                return level == 1 ? CHAR_KEYS.VITAL_TIRED : CHAR_KEYS.VITAL_CRITICAL_TIRED;
            case JAUGE.OXYGEN:
                return level == 1 ? CHAR_KEYS.VITAL_OXYGEN : CHAR_KEYS.VITAL_CRITICAL_OXYGEN;
        }

        return CHAR_KEYS.RETURN_ERROR;
    }
}

/*
 * Shows one resource's quantity, storage fill and change popups, and a two-level tooltip on hover.
 * OnEnable and OnDisable register and remove refresh handlers on the resource's Amount and
 * Stockage values. RefreshDisplay formats the text and updates the gauge. It also spawns a popup
 * for changes of at least 1 and asks the parent UI_ChildAnimationRessource to open when the amount
 * leaves zero. Start sets the icon, draws the initial state and applies the localized tooltip.
 */
using System.Linq;
using MimeRia;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using FMODUnity;
using UnityEngine.InputSystem;
using UnityEngine.Localization;

public class UI_ressourceDisplay : UI_HelpBubble
{

    [SerializeField]
    private TMP_Text _text;

    [SerializeField]
    private Image Jauge;

    [SerializeField]
    private Image Icon;

    public Image Background;

    public RESSOURCES Type;

    [SerializeField]
    private LocalizedString ToolTip;
    
    public GameObject LogBoxPrefab;
    public AnimationCurve animCurve;

    [SerializeField]
    private bool ShowStockage = true;
    

    /// <summary>
    /// Looked up from RessourceManager by Type on every access.
    /// </summary>
    Ressource GetRessource => Singleton<RessourceManager>.Access.RessourceByType(Type);


    [EasyButtons.Button]
    public void DebugRessourceSprite() =>
        Debug.Log(Singleton<RessourceManager>.Access.RessourceByType(Type));

    
    
    /// <summary>
    /// Two decimals, e.g. 3.14159 gives "3.14".
    /// </summary>
    public string RessourceQuantity
    {
        get { float value = GetRessource.Amount.Value;
            return value.ToString("F" + 2); }
    }
    public string RessourceUnit => Singleton<RessourceManager>.Access.RessourceUnit(Type);

    public string RessourceName => Singleton<RessourceManager>.Access.RessourceName(Type);

    public string Stockage
    {
        get { float value = GetRessource.Stockage.Value;
            return value.ToString("F" + 2); }
    }

    public bool HasUnit => !string.IsNullOrEmpty(RessourceUnit);

    private void OnEnable()
    {
        GetRessource.Amount.RegisterEvent(RefreshDisplay);
        GetRessource.Stockage.RegisterEvent(RefreshStockageDisplay);
    }

    private void OnDisable()
    {
        GetRessource.Amount.UnRegisterEvent(RefreshDisplay);
        GetRessource.Stockage.UnRegisterEvent(RefreshStockageDisplay);
    }

    /// <summary>
    /// The amount is passed as both old and new value, so the difference is 0: no popup and no
    /// opening, only the text and gauge are redrawn.
    /// </summary>
    private void RefreshStockageDisplay(float newValue, float oldValue)
    {
        float amount = GetRessource.Amount.Value;
        RefreshDisplay(amount, amount);
    }

    private void Start()
    {
        Icon.sprite = GetRessource.Symbol();
        // The same value twice for the same reason: the first draw must not log a change.
        RefreshDisplay(GetRessource.Amount.Value, GetRessource.Amount.Value);
        // GetComponentInParent searches this object and its ancestors, so a
        // UI_ChildAnimationRessource must exist above this display.
        if (GetRessource.Amount.Value != 0f)
            GetComponentInParent<UI_ChildAnimationRessource>().OpenSubRessources(true);
        
        if (ToolTip != null)
            LOC_ToolTip = ToolTip;
    }
    
    [EasyButtons.Button]
    void RefreshDisplay(float newValue, float oldValue = 0)
    {
        // The text always shows the floored current amount, not newValue, e.g. 7.9 shows 7.
        int value = Mathf.FloorToInt(GetRessource.Amount.Value);


        // These resource types are padded to three digits with grey leading zeros: 0 gives grey
        // "000", 7 gives grey "00" then white "7", 42 gives grey "0" then white "42", and 150 is
        // all white.
        if (Type == RESSOURCES.CARBON ||
            Type == RESSOURCES.METAL || 
            Type == RESSOURCES.RARE_EARTH ||
            Type == RESSOURCES.SULPHUR_DIOXIDE ||
            Type == RESSOURCES.WATER ||
            Type == RESSOURCES.RADIOISOTOPES ||
            Type == RESSOURCES.FUEL)
        {
            if (value == 0)
            {
                _text.text = "<color="+EquilibrageManager.GetColorHex(COLOR.GRIS_SOURIS)+">000</color>";
            }
            else if (value.ToString().Count() < 3)
            {
                _text.text = "<color="+EquilibrageManager.GetColorHex(COLOR.GRIS_SOURIS)+">"+ ((value.ToString().Count() == 2) ? "0" : "00") +"</color>" + $"<color=#FFFFFF>{value}</color>";
            }
            else
            {
                _text.text ="<color=#FFFFFF>"+ value+"</color>";
            }
        }
        else
        {
            _text.text ="<color=#FFFFFF>"+ value+"</color>";
        }

        if (ShowStockage)
        {
            Jauge.fillAmount = GetRessource.StockagePerOne;
        }

        // A popup appears only for a change of at least one unit, e.g. 10.2 to 12.0 shows +2 while
        // 10.0 to 10.6 shows nothing.
        if (Mathf.Abs(newValue - oldValue) >= 1f)
        {
            LogSignificantModif(Mathf.RoundToInt(newValue - oldValue));
        }
        
        // Opening triggers only on a change from exactly zero to non-zero.
        if (oldValue == 0f && newValue != 0)
        {
            GetComponentInParent<UI_ChildAnimationRessource>().OpenSubRessources(true);
        }
    }
    
    [EasyButtons.Button()]
    public void LogSignificantModif(int value)
    {
        // The popup is parented here as first sibling so it draws behind the display. It sinks 60
        // units over 3 s along animCurve and is destroyed at the end, while a second sequence
        // fades it in over 0.5 s, holds it 1 s and fades it out over 1 s.
        GameObject log = Instantiate(LogBoxPrefab, transform);
        log.transform.SetAsFirstSibling();

        GameObject Parent = log; 
        Image BackgroundImage = Parent.GetComponent<Image>();
        
        System.Collections.Generic.List<Image> Outline = Parent.GetComponentsInChildren<Image>().ToList().FindAll(i => i.gameObject.name.Contains("outline"));
        Image Symbol = Parent.transform.GetChild(0).GetComponent<Image>(); 
        TMP_Text text = Parent.transform.GetChild(1).GetComponent<TMP_Text>();
        
        BackgroundImage.color = (value < 0 ? UtilityClass.HexColor(26,0,0) : UtilityClass.HexColor(1,27,1));
        Outline.ForEach((o) => { o.color = (value < 0 ? UtilityClass.HexColor(136,31,11) : UtilityClass.HexColor(14,137,14)); });
        Symbol.color = (value < 0 ? UtilityClass.HexColor(233,45,8) : UtilityClass.HexColor(28,120,1));
        text.color = (value < 0 ? UtilityClass.HexColor(233,45,8) : UtilityClass.HexColor(0,255,0));
        log.transform.localPosition = new Vector3(0,0,0);

        Symbol.sprite = GetRessource.Symbol(); 
        text.text = (value < 0 ? value.ToString() : $"+{value}");

        
        CanvasGroup canvasGroup = log.AddComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        
        var seq = DOTween.Sequence()
            .SetUpdate(true)
            .SetAutoKill(true)
            .SetEase(animCurve);
        
        seq
            .Append(log.transform.DOLocalMoveY(-60.0f,3f, false))
            .OnComplete(() => Destroy(log));
        seq.Play();
        
        var seq2 = DOTween.Sequence()
            .SetUpdate(true)
            .SetAutoKill(true)
            .Join(canvasGroup.DOFade(1, 0.5f))
            .AppendInterval(1.0f)
            .Append(canvasGroup.DOFade(0, 1));
        seq2.Play();
    }

    
    
    
    public void Blink(int numberCycle)
    {

    }
    
    
    /// <summary>
    /// Both tooltip levels are scheduled with InfoBulleV2's delays. Each level clears the bubble
    /// first, so level 2 replaces level 1 rather than adding to it.
    /// </summary>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        this.InvokeActionWithDelay(() =>
        {
            ActiveLevel1();
        }, InfoBulleV2.TimingLevel1);
        
        this.InvokeActionWithDelay(() =>
        {
            ActiveLevel2();
        }, InfoBulleV2.TimingLevel2);
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnHover", Vector3.zero);
    }
    
    public void ActiveLevel1()
    {
        InfoBulleV2 activeInfobulle = Singleton<InfoBulleV2>.Access;
        activeInfobulle.ClearInfobulle();
        activeInfobulle.AddNewLine();
        // The text and colour are passed as delegates rather than fixed values.
        activeInfobulle.AddCstShortText(() => LocalizationManager.Translate("Ressource", "TOOLTIP_RESSOURCE", this), InfoBulleV2.FontType.TitiliumRegular,() => UnityEngine.Color.white, true, false, false);
        activeInfobulle.ToggleBubble(true);
    }
    
    public void ActiveLevel2()
    {
        InfoBulleV2 activeInfobulle = Singleton<InfoBulleV2>.Access;
        activeInfobulle.ClearInfobulle();
        activeInfobulle.AddNewLine();
        activeInfobulle.AddCstShortText(() => LocalizationManager.Translate("Ressource", "TOOLTIP_RESSOURCE", this), InfoBulleV2.FontType.TitiliumRegular,() => UnityEngine.Color.white, true, false, false);
        activeInfobulle.AddYellowSeparator();
        // The level-2 key is built from the enum name, e.g. WATER gives "WATER_LVL2".
        activeInfobulle.AddLongText(() => LocalizationManager.Translate("Ressource", $"{Type}_LVL2", this), Color.yellow);
        activeInfobulle.ToggleBubble(true);
    }
}

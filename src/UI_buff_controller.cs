/*
 * Shows one buff icon in a character's buff bar. Initialize sets the icon's colours from Bonus and
 * makes the icon destroy itself when the buff is removed or leaves the character's list. Update
 * mirrors the buff's JaugeAmount in the fill. Hovering schedules two tooltip levels after delays,
 * and level 2 rebuilds level 1 before adding a description.
 */
using System;
using EasyButtons;
using FMODUnity;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_buff_controller : UI_HelpBubble
{
    [Header("design")]
    [SerializeField] private Image Jauge;
    [SerializeField] private Image Symbol;
    [SerializeField] private Image Border;
    [SerializeField] private Color BackgroundBuff;
    [SerializeField] private Color OutlineBuff;
    [SerializeField] private Color BackgroundDebuff;
    [SerializeField] private Color OutlineDebuff;
    private CharacterBuff.Buff RefBuff;

    public int levelDisplayed;
    

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Both levels are scheduled on hover. The later level 2 clears the tooltip and rebuilds it
        // as level 1 plus a description.
        this.InvokeActionWithDelay(() => { ActiveLevel1();}, InfoBulleV2.TimingLevel1);
        this.InvokeActionWithDelay(() => { ActiveLevel2();}, InfoBulleV2.TimingLevel2);
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnHover");
    }


    public void Initialize(CharacterBuff.Buff buff ,ControllerChar RefChar)
    {
        RefBuff = buff;
        Symbol.sprite = buff.Icon();
        Jauge.color = buff.Bonus ? BackgroundBuff:BackgroundDebuff;
        Border.color = buff.Bonus ? OutlineBuff:OutlineDebuff;

        buff.OnRemove += () =>
        {
            Destroy(gameObject);
        };
        // A buff taken off while PAINKILLER suspends it runs no OnRemove, so leaving the list
        // takes its icon away too.
        RefChar.ListBuffChanged += (b, added) => { if (!added && b == buff && this != null) Destroy(gameObject); };
    }

    private void Update()
    {
        // JaugeAmount is used directly as a 0–1 fill amount.
        Jauge.fillAmount = RefBuff.JaugeAmount();
    }

    [Button()]
    public void SetAsBuff(bool value)
    {
        Jauge.color = value ? BackgroundBuff:BackgroundDebuff;
        Border.color = value ? OutlineBuff:OutlineDebuff;
    }
    
    public void Level1(InfoBulleV2 infobulle)
    {
        infobulle.ClearInfobulle();
        infobulle.AddNewLine(Color.white); //STATE, VALUE
        RectTransform source = infobulle.CurrentChild.transform.GetComponent<RectTransform>();
        
        infobulle.AddNewImage(RefBuff.Icon(), Color.white, 40, 40)
            .AddHorizontalSpace(7)
            .AddCstShortText(() => LocalizationManager.Translate("Buff",RefBuff.Name.ToString()), InfoBulleV2.FontType.GilroyBold, () => Color.white, false, false, false, false, false, 22)
            .AddHorizontalSpace(70)
            .AddNewImage(IconeManager.Icone(ICON.ICON_MALADIE_TIMER), Color.white, 40, 40).AddHorizontalSpace(7);
        
        // A JaugeAmount of -1 means the buff has no end, so an infinity icon is shown instead of a
        // countdown.
        if (RefBuff.JaugeAmount() == -1)
            infobulle.AddNewImage(IconeManager.Icone(ICON.ICON_INFINITY), Color.white, 40, 40);
        
        else if (RefBuff.RemainingLength != null)
        {
            // The remaining seconds are shown as minutes and seconds. For example, 125 gives "2
            // min 5 s".
            infobulle.AddCstShortText(() => {TimeSpan span = TimeSpan.FromSeconds(RefBuff.RemainingLength());
                return $"{span.Minutes} min {span.Seconds} s";
            }, InfoBulleV2.FontType.GilroyBold, () => Color.white, true, false, false, false, false, 22);
            // Index 6 matches the countdown text only while the six elements added before it on
            // this line keep their order. The fixed 130×25 size stops the line from reflowing as
            // the digits change.
            infobulle.CurrentChild.GetChild(6).GetComponent<ContentSizeFitter>().enabled = false;
            infobulle.CurrentChild.GetChild(6).GetComponent<RectTransform>().sizeDelta = new Vector2(130, 25);
        }
        
        //Vitale state
        if (LocalizationManager.KeyExist("Buff", $"{RefBuff.Name.ToString()}_STATE"))
        {
            infobulle.AddNewLine(Color.white)
                .AddCstShortText(() => LocalizationManager.Translate("Buff", $"{RefBuff.Name.ToString()}_STATE"),
                    InfoBulleV2.FontType.GilroyBold, () => Color.white, false, false, false, false, false, 21.5f);
        }
        
        //context
        if(RefBuff.ContextualState!=null)
        {
            infobulle.AddNewLine(Color.white).AddCstShortText(() => RefBuff.ContextualState(), InfoBulleV2.FontType.GilroyBold, () => Color.white, true, false, false, false, false, 21.5f);
        }
        
        // Each log entry is shown as-is, one line per entry.
        foreach (var log in RefBuff.Logs)
        {
            infobulle.AddNewLine(Color.white).AddCstShortText(() => log, InfoBulleV2.FontType.TitiliumRegular, () => Color.white);
        }
        
        infobulle.ToggleBubble(true);
    }
    
    public void ActiveLevel1()
    {
        InfoBulleV2 infobulle = Singleton<InfoBulleV2>.Access;
        Level1(infobulle);
        infobulle.ToggleBubble(true);
        levelDisplayed = 1;
    }
    public void ActiveLevel2()
    {
        InfoBulleV2 infobulle = Singleton<InfoBulleV2>.Access;
        Level1(infobulle);
        
        //if exist text
        if(LocalizationManager.KeyExist("Buff",$"{RefBuff.Name.ToString()}_DES"))
        {
            infobulle.AddYellowSeparator();
            infobulle.AddLongText(() =>
            {
                return LocalizationManager.Translate("Buff", $"{RefBuff.Name.ToString()}_DES");
            }, Color.yellow, false, 410, true, false, false, 20);
            infobulle.CurrentChild.gameObject.name = "engine description";
        }
        
        infobulle.ToggleBubble(true);
        levelDisplayed = 2;
    }
}

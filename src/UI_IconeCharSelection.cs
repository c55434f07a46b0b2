/*
 * A portrait card for one crew character, showing its name, temperature, buffs, critical-state
 * warning and selection highlight, plus floating popups for gauge changes. Start first stores the
 * portrait colours, attaches a ListenerCharUI and subscribes to the character's selection, suit,
 * death, gauge and buff events. It then polls temperature every 0.3 s after 1 s and checks again
 * after 1 s whether the character is dead. Clicking selects the character, and hover or exit
 * reapply the highlight. The card destroys itself when the character dies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using MimeRia.Character;
using UnityEngine.SceneManagement;
using UnityEngine.VFX;
using FMODUnity;
using StudioEventEmitter = FMODUnity.StudioEventEmitter;

public class UI_IconeCharSelection : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    
    public ControllerChar RefChar;
    public Image JaugeDegree;
    public TMP_Text DegreeText;

    public Image BorderSelection;
    public Image NameBackgroundSelection;
    
    public GameObject BuffContent;
    
    public TMP_Text Name;

    [Header("portrait Swap")]
    [SerializeField] private Image Portrait;
    public Image PortraitCharacter;
    public Image PortraitBorder;
    public Color PortraitCharacterColor;
    public Color PortraitBorderColor;
    
    private Color PortraitInitialColor;
    private Color PortraitBorderInitialColor;

    /// <summary>
    /// Compared against the manager's current selection on every access, so it is never stale.
    /// </summary>
    public bool CharSelected => CharSelection.GetSelectedCharacter() == RefChar;
    private CharacterManager CharSelection => Singleton<CharacterManager>.Access;

    [Header("Listener Char Head UI")]
    public UI_IconeCharAction PrefabHeadUI;
    public List<UI_CharJauge> UICharJauges;
    public GameObject LogBoxPrefab;
    public AnimationCurve animCurve;

    public void OpenCharacterPanel()
    {
        Singleton<PannelManager>.Access.CloseCurrentPannel(false);
        Singleton<PannelManager>.Access.OpenSkillPannel(RefChar, CrewQuarterPanel.Panel.Stats);
    }
    
    public void OpenStationInventoryPanel()
    {
        Singleton<PannelManager>.Access.CloseCurrentPannel(false);
        Singleton<PannelManager>.Access.OpenSkillPannel(RefChar, CrewQuarterPanel.Panel.Equipment);
    }

    public void Start()
    {
        Debug.Log(RefChar);
        // These captured colours are what UpdateEmergencyUI restores when the critical state ends,
        // so they must be read before any buff event fires.
        PortraitInitialColor = Portrait.color;
        PortraitBorderInitialColor = PortraitBorder.color;

        //Adding Listener Head UI with prefabs
        ListenerCharUI Listener = gameObject.AddComponent<ListenerCharUI>();
        Listener.RefChar = RefChar;
        Listener.UIParent = this.transform;
        Listener.PrefabHeadUI = PrefabHeadUI;

        // Destroy is deferred by Unity, so the rest of Start still runs this frame even for a dead
        // character.
        if (!RefChar.CharacterIsAlive.Value)
        {
            OnCharacterDie();
        }

        CharSelection.IndexCharSelected.RegisterEvent(RefreshSelection);
        RefChar.HasEvaSuite.RegisterEvent(RefreshPortrait);
        RefChar.characterDie += OnCharacterDie;
        // Gauge deltas are rounded before display, e.g. -2.6 becomes a -3 popup.
        RefChar.OnJaugeModification += ((jauge, value) => LogJaugeModif(jauge,Mathf.RoundToInt(value)));
        RefChar.ListBuffChanged += OnNewBuff;
        
        RefreshPortrait(RefChar.HasEvaSuite.Value);
        // Both arguments are ignored by RefreshSelection, so the 0 passed here is harmless.
        RefreshSelection((CharSelection.IndexCharSelected.Value), 0);

        InvokeRepeating(nameof(RefreshTemperature),1f,0.3f);
        Invoke(nameof(RefreshForLoadingGame), 1f);
        // The name is written only at the end of the first frame.
        StartCoroutine(Refresh());
    }

    private void RefreshTemperature()
    {
        // Heat maps linearly onto degrees: 0 gives -200°C, 0.5 gives 750°C and 1 gives 1700°C. The
        // fill uses the raw value, which Image clamps to 0..1.
        DegreeText.text = ((RefChar.HeatValue * 1900 / 1) + -200).ToString("F0") + "°C";
        JaugeDegree.fillAmount = RefChar.HeatValue;
    }
    
    public TMP_Text CriticalState;
    public Sequence CriticalStateSeq;
    void OnNewBuff(CharacterBuff.Buff buff, bool isNewBuff)
    {
        BuffContent.SetActive(RefChar.CharBuff.Count > 0);
        CriticalState.text = LocalizationManager.Translate("Buff", "CRITICAL_STATE");
        UpdateEmergencyUI(RefChar.HasCriticalBUff);
        
        // The text alpha doubles as the shown or hidden marker: 0 means the warning is not
        // visible.
        if (RefChar.HasCriticalBUff && CriticalState.color.a == 0) // Uniquement si l'état a changé
        {
            if(CriticalStateSeq.IsActive() && CriticalStateSeq.IsPlaying()){ // Si une Sequence est déjà entrain d'être jouée, on la stop pour la remplacer par la nouvelle
                CriticalStateSeq.Kill(false);
                CriticalStateSeq = null;
            }
            CriticalStateSeq = DOTween.Sequence()
                .SetAutoKill(true)
                .SetUpdate(true)
                .OnKill(() => {
                    CriticalStateSeq = null; 
                })
                .Append(CriticalState.DOFade(1, 1))
                .Play();
            this.InstructionWithDelayXtimes(1f, 10, () =>
            {
                FMODUnity.RuntimeManager.PlayOneShot("event:/UI/HUD/Alert/CriticalState", Vector3.zero);
            });
        }
        else if (!RefChar.HasCriticalBUff && CriticalState.color.a != 0)
        {
            if (CriticalStateSeq != null && CriticalStateSeq.IsPlaying()){
                CriticalStateSeq.Kill(false);
                CriticalStateSeq = null;
            }
            CriticalStateSeq = DOTween.Sequence()
                .SetAutoKill(true)
                .SetUpdate(true)
                .OnKill(() => {
                    CriticalStateSeq = null; 
                })
                .Append(CriticalState.DOFade(0, 1))
                .Play();
        }
    }
    
    
    private Tween _tweenAnimation;
    
    /// <summary>
    /// Any previous looping tween is killed first so only one colour loop is tracked. The stored
    /// red tween yoyos forever in unscaled time, taking half the given duration each way, e.g. 0.5
    /// gives 0.25 s.
    /// </summary>
    public void NewAnimation(float speed)
    {
        if (_tweenAnimation != null)
        {
            _tweenAnimation.Kill();
            _tweenAnimation = null;
        }

        _tweenAnimation = CriticalState.DOColor(Color.white, speed);
        _tweenAnimation = CriticalState.DOColor(Color.red, speed/2);
        _tweenAnimation.SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
        _tweenAnimation.Play();
    }
    
    /// <summary>
    /// Active switches the portrait to the dark red colour and the configured tints. Inactive stops
    /// the colour loop and restores the colours captured in Start, with the character image reset
    /// to white.
    /// </summary>
    public void UpdateEmergencyUI(bool active)
    {
        if (active)
        {
            NewAnimation(0.5f);
            Portrait.color = Singleton<GlobalRef>.Access.ColorManager.SkillRedDark;
            PortraitBorder.color = PortraitBorderColor;
            PortraitCharacter.color = PortraitCharacterColor;
        }
        else
        {
            if (_tweenAnimation != null)
            {
                _tweenAnimation.Kill();
                _tweenAnimation = null;
            }

            Portrait.color = PortraitInitialColor;
            PortraitBorder.color = PortraitBorderInitialColor;
            PortraitCharacter.color = Color.white;
        }
    }
    
    IEnumerator Refresh()
    {
        yield return new WaitForEndOfFrame();
        
        Name.text = RefChar.CharName;
    }

    void RefreshForLoadingGame()
    {
        if (!RefChar.CharacterIsAlive.Value)
        {
            OnCharacterDie();
        }
    }

    /// <summary>
    /// Removes this card from the manager's selection index so it is not called after destruction.
    /// </summary>
    private void OnDestroy()
    {
        CharSelection.IndexCharSelected.UnRegisterEvent(RefreshSelection);
    }

    public void RefreshSelection(int newValue, int oldValue)
    {
        ChangeColor();
    }

    /// <summary>
    /// Reads the suit flag directly rather than the arguments: the EVA sprite is used while the
    /// suit is on, otherwise the UI sprite.
    /// </summary>
    private void RefreshPortrait(bool value, bool oldValue = false)
    {
        PortraitCharacter.sprite = RefChar.HasEvaSuite.Value ? RefChar.GetCharacterSpriteEva() : RefChar.GetCharacterSpriteUI();
    }

    public void OnCharacterDie()
    {
        Destroy(this.gameObject);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        CharSelection.SetPlayerSelected(RefChar); 
        
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick", Vector3.zero);
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        ChangeColor(); 
        
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnHover", Vector3.zero);
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        ChangeColor();
    }

    /// <summary>
    /// The result depends only on whether this character is selected, not on hover, so enter and
    /// exit just reapply the current state.
    /// </summary>
    private void ChangeColor()
    {
        BorderSelection.gameObject.SetActive(CharSelected);

        NameBackgroundSelection.color = CharSelected ? 
            EquilibrageManager.GetColor(COLOR.JAUNE_CITRON) : 
            new Color(0, 0, 0, 0.65f);
        
        Name.color = CharSelected ? Color.black : Color.white;
    }
    
    
    /// <summary>
    /// Spawns a gauge-change popup. The prefab must have the symbol image as child 0, the text as
    /// child 1, and outline images whose names contain "outline". Negative values use the red
    /// palette and others the green one. It rises 150 units over 3 s along animCurve and is
    /// destroyed at the end. A second sequence fades it in over 0.5 s, holds it 1 s and fades it
    /// out over 1 s.
    /// </summary>
    [EasyButtons.Button()]
    public void LogJaugeModif(JAUGE jauge, int value)
    {
        GameObject log = Instantiate(LogBoxPrefab, Portrait.transform);

        GameObject Parent = log; 
        Image BackgroundImage = Parent.GetComponent<Image>();
        List<Image> Outline = Parent.GetComponentsInChildren<Image>().ToList().FindAll(i => i.gameObject.name.Contains("outline"));
        Image Symbol = Parent.transform.GetChild(0).GetComponent<Image>(); 
        TMP_Text text = Parent.transform.GetChild(1).GetComponent<TMP_Text>();
        
        BackgroundImage.color = (value < 0 ? UtilityClass.HexColor(26,0,0) : UtilityClass.HexColor(1,27,1));
        Outline.ForEach((o) => { o.color = (value < 0 ? UtilityClass.HexColor(136,31,11) : UtilityClass.HexColor(14,137,14)); });
        Symbol.color = (value < 0 ? UtilityClass.HexColor(233,45,8) : UtilityClass.HexColor(28,120,1));
        text.color = (value < 0 ? UtilityClass.HexColor(233,45,8) : UtilityClass.HexColor(0,255,0));
        // Placed in the Portrait's local space before reparenting; SetParent keeps world position
        // by default, so the popup starts just below the portrait. As first sibling it draws
        // behind the card's other children.
        log.transform.localPosition = new Vector3(0,-24,0);
        log.transform.SetParent(this.transform);
        log.transform.SetAsFirstSibling();
        

        // Find returns null when no gauge of this type is listed, and reading its symbol then
        // throws.
        Symbol.sprite = UICharJauges.Find(j=>j.JaugeType == jauge).SymbolJauge.sprite; 
        // Zero counts as non-negative and shows as "+0".
        text.text = (value < 0 ? value.ToString() : $"+{value}");
        
        
        CanvasGroup canvasGroup = log.AddComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        
        var seq = DOTween.Sequence()
            .SetUpdate(true)
            .SetAutoKill(true)
            .SetEase(animCurve);
        
        seq
            .Append(log.transform.DOLocalMoveY(150f,3f, false))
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

}

/*
 * Draws one upgrade row in the engine upgrade list. Initialize fills the symbol, title and
 * tooltip, and marks installed upgrades with a checkmark. For an uninstalled upgrade it greys the
 * row when the controller says it can't be built yet, and adds one cost entry per resource in
 * InstallCost. Hover colours depend on the manager's UpgradeManager.CurrentUpgrade, and clicks
 * reach the OnClick callback only while the upgrade is not installed.
 */
using DG.Tweening;
using MimeRia;
using MimeRia.Engine;
using UnityEngine.Events;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

    public class ConstructionEngineInstallUpgrade : MonoBehaviour
    {
        public Image Background;
        public Color Base, Hover, Gray;
    	public Image Symbol;
    	public TMP_Text Title;

        public GameObject DescInstalled, Checkmark;
        private ConstructionEngineManager ConstructionEnginePanel;
        public UnityAction<ConstructionEngineInstallUpgrade> OnClick;
        
        public Upgrade UpgradeEngine;
        
        public GameObject Ressource;
    	public Transform Content;
    
		public ToolTipsUISimple tooltip;

        public void Initialize(ConstructionEngineManager constructionEnginePanel, Upgrade upgrade,
            ControllerEngineUpgrade controller, UnityAction<ConstructionEngineInstallUpgrade> onClick)
        {
			UpgradeEngine = upgrade;
            ConstructionEnginePanel = constructionEnginePanel;
			OnClick = onClick;
			Symbol.sprite = upgrade.Symbol;
			Title.text = upgrade.Name;
			tooltip.iconSprite = upgrade.Symbol;
			tooltip.textValues.text = upgrade.Name;
			tooltip.descriptionValues.text = upgrade.Description;
            DescInstalled.SetActive(upgrade.Installed);
            Checkmark.SetActive(upgrade.Installed);
            
            if (!upgrade.Installed)
            {
                // Every child Image and TMP_Text is greyed. Then the first Image found, which is
                // the row's own Image when it has one, gets the same colour Refresh uses for an
                // inactive background.
                if (!controller.UpgradeAvailableToConstruct(upgrade))
                {
                    GetComponentsInChildren<Image>().ForEach(i=>i.color = Gray);
                    GetComponentsInChildren<TMP_Text>().ForEach(i=>i.color = Gray);
                    GetComponentsInChildren<Image>()[0].color = UtilityClass.HexColor(0, 0, 0, 0);
                }
            
                upgrade.InstallCost.ForEach(e=> {
            
                    GameObject r = Instantiate(Ressource, Content);
                    var tt = r.GetComponent<ToolTipsUISimple>();
                    tt.useIcon = true;
                    tt.useText = true;
    				tt.iconSprite = RessourceManager.Access.RessourceSymbol(e.Key);
    				tt.textValues.text = RessourceManager.Access.RessourceName(e.Key);
                    // Shows held/required, with the held amount rounded to whole units by F0.
                    // Holding 7.4 of 10 shows 7/10 in red, because the colour test compares the
                    // unrounded 7.4 with 10; holding 10 or more shows green.
                    r.GetComponentInChildren<TMP_Text>().text = RessourceManager.Access.RessourceValue(e.Key).ToString("F0")+"/"+e.Value.ToString();

                    r.GetComponentInChildren<TMP_Text>().color = RessourceManager.Access.RessourceValue(e.Key) >=e.Value
                        ? EquilibrageManager.GetColor(COLOR.VERT_FLUO)        
                        : EquilibrageManager.GetColor(COLOR.ROUGE_FLUO);

                    // Hovering a cost entry forwards to this row's enter and exit handlers, so
                    // moving onto a cost keeps the row highlighted; both variables hold the same
                    // tooltip component.
                    var ttsEnter = r.GetComponent<ToolTipsUISimple>();
                    ttsEnter.OnEnterAction += OnPointerEnter;
                    var ttsExit = r.GetComponent<ToolTipsUISimple>();
                    ttsExit.OnExitAction += OnPointerExit;
                    r.GetComponentInChildren<Image>().sprite = IconeManager.IconeRessource(e.Key);
                });
            }
        }
        public void OnPointerEnter() => Refresh(true, true);
        /// <summary>
        /// After hover, the row stays Base-coloured only while it is the upgrade manager's current
        /// selection; the null check covers rows that were never initialized.
        /// </summary>
        public void OnPointerExit() => Refresh(ConstructionEnginePanel != null && ConstructionEnginePanel.UpgradeManager.CurrentUpgrade == this);
        
        public void OnPointerClick()
        {
            if (!UpgradeEngine.Installed)
                OnClick?.Invoke(this);
        }
        
    	public void Refresh(bool active, bool hover = false) =>  Background.color = active ? (hover ? Hover : Base) : UtilityClass.HexColor(0, 0, 0, 0);
    }

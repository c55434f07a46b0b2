/*
 * Shows one collapsible category of buildable engines. Initialize rebuilds one item per
 * ControllerEngine under Content and routes each item's click back to OnClickEngine. Selecting an
 * item records it as CurrentItem, highlights it, and switches the shared
 * ConstructionEngineManager's panels: the install panel shows that engine while the upgrade panel
 * is hidden and cleared. Clicking the same item again hides the install panel. The header's
 * colours follow pointer hover and whether the manager's CurrentTab is this category.
 */
using System.Collections.Generic;
using DG.Tweening;
using MimeRia;
using MimeRia.Engine;
using UnityEngine.Events;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

    public class ConstructionEngineCategory : MonoBehaviour
    {
        public TMP_Text Title;
        public Image Background;
        public ScrollRect ScrollView;
        public RectTransform Arrow;
        public Color Base, Hover;
        public Transform Content;

        public GameObject ConstructionEngineItemPrefab;
        public UnityAction<ConstructionEngineCategory> OnClick;
        private ConstructionEngineManager Controller;
        public ConstructionEngineItem CurrentItem;
        public List<GameObject> EnginePrefabs = new List<GameObject>();
        public UnityAction<ConstructionEngineItem> OnClickEngineAction;
        
        public List<ControllerEngine> Engines = new List<ControllerEngine>();
        
        private bool CanBuild = false;
    	/// <summary>
    	/// Turns the arrow a quarter turn (90 degrees on Z) when rotate is true, and back to zero
    	/// otherwise.
    	/// </summary>
    	public void RotateArrow(bool rotate) => Arrow.localEulerAngles = rotate ? new Vector3(0, 0, 90) : new Vector3(0, 0, 0);

        public void OnPointerEnter() => Refresh(true, true);
        /// <summary>
        /// On leaving, the header keeps its active colours only while the manager's CurrentTab is
        /// this category; Controller is set in Initialize, so Initialize must run first.
        /// </summary>
        public void OnPointerExit() => Refresh(Controller.CurrentTab == this);
        /// <summary>
        /// Inactive headers get a fixed hex background with grey title and arrow; active ones get
        /// black title and arrow, over Hover while hovered and over Base otherwise.
        /// </summary>
        public void Refresh(bool active, bool hover = false)
    	{
    		Background.color = active ? (hover ? Hover : Base) : UtilityClass.HexToColor("2f2f2f");    	
    		Title.color = active ? Color.black : EquilibrageManager.GetColor(COLOR.GRIS_SOURIS);
            Arrow.GetComponent<Image>().color = active ? Color.black : EquilibrageManager.GetColor(COLOR.GRIS_SOURIS);
    	}
    	/// <summary>
    	/// canBuild is stored and later passed to the install panel, where it decides whether the
    	/// install button shows. Items from a previous call are destroyed first, so calling again
    	/// replaces the list instead of appending to it.
    	/// </summary>
    	public void Initialize(List<ControllerEngine> engines, UnityAction<ConstructionEngineCategory> onClick, ConstructionEngineManager constructionEnginePanel, bool canBuild = true)
        {
            CanBuild = canBuild;
    		Controller = constructionEnginePanel;
    		OnClick= onClick;
            Engines = engines;
            // The handler is removed then added on every Initialize, so OnClickEngine
            // fires once per click; OnDestroy removes the subscription.
            OnClickEngineAction -= OnClickEngine;
            OnClickEngineAction += OnClickEngine;
            
            EnginePrefabs.ForEach(i=> Destroy(i));
            EnginePrefabs.Clear();
            
            foreach (var engine in engines)
            {
                GameObject e = Instantiate(ConstructionEngineItemPrefab, Content);
                // Each item receives OnClickEngineAction, the delegate holding OnClickEngine, so
                // its clicks come back to this category.
                e.GetComponent<ConstructionEngineItem>().Initialize(engine, constructionEnginePanel, OnClickEngineAction);
                EnginePrefabs.Add(e);
            }
        }

        public void OnClickEngine(ConstructionEngineItem engine)
        {
            // A second click on the selected item deselects it: the install panel is hidden and
            // its upgrade icons are destroyed.
            if (engine == CurrentItem)
            {
                CurrentItem = null;
                Controller.InstallManager.gameObject.SetActive(false);
                Controller.InstallManager.Clear();
            }
            else
            {
                CurrentItem = engine;
                // Only the item equal to CurrentItem is drawn highlighted; every other item in the
                // category is redrawn as unselected.
                EnginePrefabs.ForEach(e=> e.GetComponent<ConstructionEngineItem>().Refresh(e.GetComponent<ConstructionEngineItem>() == CurrentItem));
                // The install panel is shown, the upgrade panel is hidden and emptied, then the
                // install panel is refilled for the chosen engine and any upgrade selection is
                // cleared.
                Controller.InstallManager.gameObject.SetActive(true);
                Controller.UpgradeManager.gameObject.SetActive(false);
                Controller.UpgradeManager.Clear();
                Controller.InstallManager.Clear();
                Controller.InstallManager.Initialize(Controller, engine.Engine, CanBuild);
                Controller.UpgradePanel.ClearSelection();
            }
        }

        /// <summary>
        /// Drops the selection and redraws every item as unselected, without touching the install
        /// or upgrade panels.
        /// </summary>
        public void ClearSelection()
        {
            CurrentItem = null;
            EnginePrefabs.ForEach(e=> e.GetComponent<ConstructionEngineItem>().Refresh(false));
        }
        
        public void ToggleAllItem(bool active)
        {
            EnginePrefabs.ForEach(i=> i.GetComponent<ArmoryItemPrefab>().interactable = active);
        }

        public void ToggleScrollBar(bool active)
        {
            ScrollView.enabled = active;
        }
    	/// <summary>
    	/// A header click reports this category to the callback given in Initialize; the null check
    	/// covers clicks that arrive before Initialize.
    	/// </summary>
    	public void OnPointerClick() => OnClick?.Invoke(this);
        public void OnDestroy()
        {
            OnClickEngineAction -= OnClickEngine;
        }
    }

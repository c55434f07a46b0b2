/*
 * A single shared tooltip bubble that callers build step by step. A caller clears it, chains Add*
 * calls that instantiate prefabs under VerticalLayout or under CurrentChild, then shows it with
 * ToggleBubble(true). CurrentChild acts as an insertion cursor that some calls move and others
 * only read, so the order of calls decides how elements nest. Texts come from functions, so they
 * can be re-evaluated every frame through _refreshEachFrame. While visible, Update places the
 * bubble at the mouse and flips its pivot so it stays on screen.
 */
using System;
using System.Collections.Generic;
using EasyButtons;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InfoBulleV2 : Singleton<InfoBulleV2>
{
    public enum FontType
    {
        GilroyBold,
        TitiliumRegular,
        TitiliumBold,
        TitiliumSemiBold
    }

    /// <summary>
    /// Delays in seconds before a bubble is shown; UI_HelpBubble waits TimingLevel1 after the
    /// pointer enters.
    /// </summary>
    public static float TimingLevel1 = 0.1f;

    public static float TimingLevel2 = 1f;


    [Header("game design")] public RectTransform _verticalLayoutRecTransf;
    public Transform VerticalLayout;

    [SerializeField] private Vector3 HelpBubbleOffset;

    public float cursorWidth;
    public float cursorHeigth;


    public GameObject SpacePrefab;
    public GameObject ImagePrefab;

    public GameObject LongTextPrefab;
    public GameObject YellowSeparator;
    public GameObject PrerequisitePrefab;


    public GameObject LineVerticalLayout;

    public GameObject LineHorizontalLayoutContentSizeFitter;
    public GameObject LineHorizontalLayoutContentSizeParent;

    public GameObject ShortTextGilroyBold;
    public GameObject ShortTextTitiliumRegular;
    public GameObject ShortTextTitiliumBold;
    public GameObject ShortTextTitiliumSemiBold;

    /// <summary>
    /// Per-frame updaters for text and colour, run by Update only while the bubble is visible and
    /// emptied by ClearInfobulle.
    /// </summary>
    private List<UnityAction> _refreshEachFrame = new List<UnityAction>();


    /// <summary>
    /// Parent that AddCstShortText, AddNewImage and AddHorizontalSpace instantiate into;
    /// AddNewLine, the space methods, AddPrerequisite and AddLongText replace it.
    /// </summary>
    public Transform CurrentChild;
    public bool reverseEffect = false;

    public Transform referenceObject = null;
    private CanvasScaler _canvasScaler;

    [Button]
    public InfoBulleV2 AddNewLine(Color BackgroundColor = default, bool background = false, bool insideCurrentChild = false,
        bool horizontalLine = true, bool contentSizeFitter = true, bool reverse = false)
    {
        // Prefab choice: a horizontal line with a fitter uses
        // LineHorizontalLayoutContentSizeFitter, a horizontal line without one uses
        // LineHorizontalLayoutContentSizeParent, and any other line uses LineVerticalLayout;
        // nesting under CurrentChild builds sub-rows.
        CurrentChild = Instantiate(
            horizontalLine
                ? contentSizeFitter
                    ? LineHorizontalLayoutContentSizeFitter
                    : LineHorizontalLayoutContentSizeParent
                : LineVerticalLayout, insideCurrentChild ? CurrentChild : VerticalLayout).transform;
        // The line prefab must carry an Image; it stays hidden unless a background is requested.
        var image = CurrentChild.GetComponent<Image>();
        image.enabled = background;
        reverseEffect = reverse;
        if (background)
        {
            image.color = BackgroundColor;
        }


        return this;
    }

    public InfoBulleV2 AddEmptyElement()
    {
        CurrentChild = Instantiate(SpacePrefab, VerticalLayout).transform;
        // A zero-size spacer that becomes CurrentChild, so later elements nest inside it.
        CurrentChild.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
        return this;
    }

    public InfoBulleV2 StretchCurrentChild()
    {
        CurrentChild.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0f);
        CurrentChild.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);

        return this;
    }

    public InfoBulleV2 UpCurrentChild()
    {
        // Moves the cursor back to the parent so the next elements go beside the current container
        // rather than inside it.
        CurrentChild = CurrentChild.transform.parent;
        return this;
    }

    [Button]
    public InfoBulleV2 AddVerticalSpace(float height)
    {
        // Unlike AddHorizontalSpace, this spacer goes straight under VerticalLayout and becomes
        // the new CurrentChild.
        CurrentChild = Instantiate(SpacePrefab, VerticalLayout).transform;
        CurrentChild.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, height);
        return this;
    }

    [Button]
    public InfoBulleV2 AddHorizontalSpace(float width, bool overrideCurrentChild = false)
    {
        // The spacer is added inside the current line and, by default, leaves CurrentChild
        // pointing at that line.
        var temp = Instantiate(SpacePrefab, CurrentChild).transform;
        temp.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 0f);
        if (overrideCurrentChild)
        {
            CurrentChild = temp;
        }

        return this;
    }


    public InfoBulleV2 AddYellowSeparator()
    {
        // The width is set at once to the bubble's inner width; CurrentChild is left unchanged.
        var temp = Instantiate(YellowSeparator, VerticalLayout).GetComponent<UI_RectTransfParentWidth>();
        temp.RefrehWidth();

        return this;
    }


    public void AddLineCost(Func<Dictionary<RESSOURCES, float>> cost)
    {
        // Builds one row: a "COST :" label, then for each resource its amount, its symbol and a
        // 10-unit gap.
        AddNewLine(Color.white, false, false);
        AddCstShortText(() => { return LocalizationManager.Translate("MainUI", "COST") + " :  "; },
            FontType.TitiliumRegular,
            () => { return Color.white; }, false, false, false, false,
            false, 22f);
        // The label just instantiated is the last child of the row, so its top margin is pulled up
        // by 5.
        CurrentChild.GetChild(CurrentChild.childCount - 1).GetComponent<TMP_Text>().margin =
            new Vector4(0f, -5f, 0f, 0f);
        // The keys come from one call to cost(), but each amount text calls cost() again every
        // frame and looks up its key, so later results must still contain every key of the first.
        // With F1, 12.345 shows as "12.3".
        foreach (var ressource in cost())
        {
            AddCstShortText(() => { return cost()[ressource.Key].ToString("F1"); }, FontType.TitiliumRegular,
                () => { return Color.white; },
                true, false, false, false, false, 21.5f);
            CurrentChild.GetChild(CurrentChild.childCount - 1).GetComponent<TMP_Text>().margin =
                new Vector4(0f, -5f, 0f, 0f);
            AddNewImage(Singleton<RessourceManager>.Access.RessourceSymbol(ressource.Key), Color.white, 30f, 30f);
            AddHorizontalSpace(10f);
        }
    }


    public InfoBulleV2 AddPrerequisite(List<string> prerequisites)
    {
        // The prerequisite block becomes CurrentChild and receives one entry per string, in list
        // order.
        CurrentChild = Instantiate(PrerequisitePrefab, VerticalLayout).transform;
        var prefab = CurrentChild.GetComponent<PrerquisiteController>();
        prerequisites.ForEach((string text) => { prefab.NewPrerquisite(text); });
        return this;
    }

    public void DrawOnlyPrerequisite(List<string> prerequisites)
    {
        // Clearing first means the bubble shows only the prerequisites.
        ClearInfobulle();
        AddPrerequisite(prerequisites);
        ToggleBubble(true);
    }


    #region Text


    [EasyButtons.Button]
    public InfoBulleV2 AddCstShortText(Func<string> text, FontType font, Func<Color> color, bool refreshText = false,
        bool refreshColor = false, bool italic = false, bool underline = false, bool upercase = false,
        float fontSize = 21.5f)
    {
        // Wrapping order is upper case, then italic, then underline; "cost" with all three set
        // becomes "<u><i>COST</i></u>".
        string returnText()
        {
            var temp = text();
            if (upercase)
            {
                temp = temp.ToUpper();
            }

            if (italic)
            {
                temp = $"<i>{temp}</i>";
            }

            if (underline)
            {
                temp = $"<u>{temp}</u>";
            }

            return temp;
        }

        // Unknown font values fall back to GilroyBold. The text goes into CurrentChild without
        // moving the cursor, so repeated calls line up in the same row.
        var result = Instantiate(
                font switch
                {
                    FontType.GilroyBold => ShortTextGilroyBold,
                    FontType.TitiliumBold => ShortTextTitiliumBold,
                    FontType.TitiliumRegular => ShortTextTitiliumRegular,
                    FontType.TitiliumSemiBold => ShortTextTitiliumSemiBold,
                    _ => ShortTextGilroyBold
                }, CurrentChild)
            .GetComponent<TMP_Text>();
        result.fontSize = fontSize;
        result.color = color();
        result.text = returnText();
        // Text and colour are each evaluated once here and then, if requested, again every frame.
        if (refreshText)
        {
            _refreshEachFrame.Add(
                delegate { result.text = returnText(); });
        }

        if (refreshColor)
        {
            _refreshEachFrame.Add(delegate { result.color = color(); });
        }


        return this;
    }


    [Button]
    public InfoBulleV2 AddLongText(Func<string> text, Color color, bool refreshText = false, float textwidth = 410,
        bool italic = false, bool underline = false, bool upercase = false, float fontSize = 21.5f, bool bold = false)
    {
        // The same wrapping as short text, with bold applied after upper case and before italic.
        string returnText()
        {
            var temp = text();
            if (upercase)
            {
                temp = temp.ToUpper();
            }

            if (bold)
            {
                temp = $"<b>{temp}</b>";
            }

            if (italic)
            {
                temp = $"<i>{temp}</i>";
            }

            if (underline)
            {
                temp = $"<u>{temp}</u>";
            }

            return temp;
        }

        var result = Instantiate(LongTextPrefab, VerticalLayout).GetComponent<TMP_Text>();

        // A long text always sits directly under VerticalLayout and becomes the cursor.
        CurrentChild = result.transform;

        result.fontSize = fontSize;
        result.text = returnText();
        // Any transparency in the given colour is dropped by forcing full alpha.
        color.a = 1f;
        result.color = color;
        // preferredHeight is read after the text is assigned, so the height fits the wrapped text
        // at the given width. Later per-frame refreshes change the text but not this height.
        result.rectTransform.sizeDelta = new Vector2(textwidth, result.preferredHeight);


        if (refreshText)
        {
            _refreshEachFrame.Add(delegate { result.text = returnText(); });
        }
 

        return this;
    }

    #endregion

    [Button]
    public InfoBulleV2 AddNewImage(Sprite Image, Color color, float width = 40, float height = 40)
    {
        // The image is placed inside CurrentChild and leaves the cursor where it was.
        var temp = Instantiate(ImagePrefab, CurrentChild).GetComponent<Image>();
        temp.sprite = Image;
        temp.rectTransform.sizeDelta = new Vector2(width, height);
        temp.color = color;


        return this;
    }

    [Button]
    public InfoBulleV2 ClearInfobulle()
    {
        var counter = VerticalLayout.childCount;
        for (var a = 0; a < counter; a++)
        {
            // DestroyImmediate removes the child at once, so index 0 always holds the next
            // remaining child and the count taken beforehand covers all of them.
            DestroyImmediate(VerticalLayout.GetChild(0).gameObject);
        }

        _refreshEachFrame.Clear();
 
        // Resets the VerticalLayoutGroup on this object, along with the flags, so the next bubble
        // starts from default spacing.
        GetComponent<VerticalLayoutGroup>().spacing = 10f;
        reverseEffect = false;
        referenceObject = null;
        return this;
    }

    public bool IsInfobulleCleared()
    {
        return (VerticalLayout.childCount == 0);
    }


    [Button]
    public InfoBulleV2 Refresh()
    {
        // Layout rebuilds and Update need the layout active; it is turned off again at the end,
        // and ToggleBubble sets the final state.
        VerticalLayout.gameObject.SetActive(true);
        // GetComponentsInChildren lists parents before their children, so one pass can size a
        // parent before its children have grown. Repeating the passes lets outer layouts pick up
        // the sizes of inner ones.
        for (var i = 0; i < 2; i++)
        {
            foreach (var component in GetComponentsInChildren<LayoutGroup>())
            {
                Component layout = component;


                LayoutRebuilder.ForceRebuildLayoutImmediate(layout.GetComponent<RectTransform>());
                LayoutRebuilder.ForceRebuildLayoutImmediate(layout.GetComponent<RectTransform>());
            }
        }

        // Running Update here places the bubble and applies the per-frame texts before it first
        // appears.
        Update();
        VerticalLayout.gameObject.SetActive(false);

        return this;
    }


    protected override void Start()
    {
        base.Start();
        // The CanvasScaler's transform scale turns layout sizes into screen pixels in Update.
        _canvasScaler = GetComponentInParent<CanvasScaler>();
        ToggleBubble(false);
    }
    #region Enable disable

    public void ToggleBubble(bool value = true)
    {
        // Hiding also clears all content and cancels pending Invoke calls on this component.
        if (!value)
        {
            ClearInfobulle();
            CancelInvoke();
        }

        if (value)
        {
            // Refresh leaves the layout inactive, so the SetActive that follows decides the final
            // visibility.
            Refresh();
        }

        VerticalLayout.gameObject.SetActive(value);
    }
    #endregion

    private void Update()
    {
        if (!VerticalLayout.gameObject.activeInHierarchy)
        {
            return;
        }


        // sizeDelta is in canvas units, so it is multiplied by the canvas scale before being
        // compared with the screen size.
        var UIscale = _canvasScaler.transform.localScale;
        var inputPosMouse = (Vector3)Singleton<InputManager>.Access.InputControls.Game.MousePosition.ReadValue<Vector2>();
        _verticalLayoutRecTransf.position = new Vector3(inputPosMouse.x, inputPosMouse.y, 0f);
        // The pivot flips to 1 on an axis when the bubble would run past the screen edge on that
        // axis. For example, with a screen width of 1920, the mouse at x 1800 and a bubble width
        // of 300 at scale 1, 1800 + 300 = 2100 > 1920, so the bubble extends to the left of the
        // cursor.
        _verticalLayoutRecTransf.pivot = new Vector2(_verticalLayoutRecTransf.position.x + _verticalLayoutRecTransf.sizeDelta.x * UIscale.x > Screen.width ? 1 : 0,
            _verticalLayoutRecTransf.position.y + _verticalLayoutRecTransf.sizeDelta.y * UIscale.y > Screen.height ? 1 : 0);
        _refreshEachFrame.ForEach((UnityAction t) => { t(); });
    }

    private void OnRectTransformDimensionsChange()
    {
        // Any size change of this rectangle re-fits the separators and other width followers to
        // the new inner width.
        RefreshChildTrans();
    }

    public void RefreshChildTrans()
    {
        foreach (var child in GetComponentsInChildren<UI_RectTransfParentWidth>())
        {
            child.RefrehWidth();
        }
    }
}

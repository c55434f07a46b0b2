/*
 * Fills the shared InfoBulleV2 bubble for a transformator engine at two hover levels. Level 1
 * shows the name and description; level 2 clears the bubble and adds the upgrade section between
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolTipsTransformateur : ToolTipsEngine
{
    #region IMPLEMENTATION
    private ControllerTransformator _refTransformateur;
    public UnityEngine.Localization.LocalizedString State;
    public Sprite Arrow;
    protected override void Start()
    {
        base.Start();
        _refTransformateur = this.GetComponent<ControllerTransformator>();
    }
    public override void ActiveLevel1()
    {
        var Instance = InfoBulleV2.Access;
        AddEngineName(Instance);
        Instance.AddNewLine(Color.white, false, false, true, true, false);
        (Instance.CurrentChild.GetComponent<HorizontalLayoutGroup>()).spacing = 20f;
        AddEngineDescription(Instance);
        Instance.ToggleBubble(true);

    }
    public override void ActiveLevel2()
    {
        var Instance = InfoBulleV2.Access;
        // Clearing first means level 2 replaces level 1's content instead of appending to it.
        Instance.ClearInfobulle();
        AddEngineName(Instance);
        Instance.AddNewLine(Color.white, false, false, true, true, false);
        (Instance.CurrentChild.GetComponent<HorizontalLayoutGroup>()).spacing = 20f;

        AddEngineUpgrade(Instance);
        AddEngineDescription(Instance);
        Instance.ToggleBubble(true);
    }
    #endregion
}

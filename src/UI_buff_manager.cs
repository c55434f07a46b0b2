/*
 * Fills the buff grid. On Start it subscribes to the character's buff list changes and replays the
 * buffs already present. Each added, visible buff gets a controller icon and the layout is marked
 * for rebuild, while each icon removes itself.
 */
using MimeRia.Character;
using UnityEngine;
using UnityEngine.UI;

public class UI_buff_manager : MonoBehaviour
{
    [SerializeField] private UI_IconeCharSelection Master;
    [SerializeField] private UI_buff_controller BuffPrefab;
    public GridLayoutGroup layout;

    void Start()
    {
        Master.RefChar.ListBuffChanged += OnNewBuff;
        foreach (var b in Master.RefChar.CharBuff) OnNewBuff(b, true);
    }

    public void OnNewBuff(CharacterBuff.Buff buff, bool isNewBuff)
    {
        // Removal events are ignored here because each icon destroys itself when its buff goes
        // away.
        if(isNewBuff && buff.Visible)
        {
            var icone = Instantiate(BuffPrefab, transform);
            icone.Initialize(buff, Master.RefChar);
            LayoutRebuilder.MarkLayoutForRebuild(layout.GetComponent<RectTransform>());
        }
    }
}

// The "Game" scene's stream-mode gauge (JaugeHazardV2): the countdown, the revenge level, the vote
// slots (EventController), the sub message and the chat message prefab. The gauge removes itself
// when stream mode is off.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameScene
    {
        public static JaugeHazardV2 HazardGauge;

        public static void BuildStream()
        {
            // The gauge hangs under Stream, then Panel, on the canvas rather than the HUD. It is
            // kept there because the HUD is what the gauge disables.
            Transform stream = Make.Ui("Stream", Canvas.transform).transform;
            Transform panel = Make.Ui("Panel", stream).transform;
            HazardGauge = Make.Ui<JaugeHazardV2>("HazardGauge", panel);
            Transform gauge = HazardGauge.transform;
            HazardGauge.CoolDown = Make.Text("CoolDown", gauge);
            HazardGauge.RevengePercent = Make.Text("RevengePercent", gauge);
            HazardGauge.Level = Make.Text("Level", gauge);
            HazardGauge.SubMessage = Make.Text("SubMessage", gauge);
            HazardGauge.MadeJaugeProgress = new LocalizedString("MainUI", "TWITCH_GAUGE_PROGRESS");
            HazardGauge.BotPromoMessage = new LocalizedString("MainUI", "TWITCH_BOT_PROMO");
            Transform slots = Make.Ui("Votes", gauge).transform;
            // Three vote slots; slot i gets the HazardEvent whose value is i. They are added to
            // CommandDiplay in the same order.
            for (int i = 0; i < 3; i++)
            {
                EventController slot = Make.Ui<EventController>("Vote" + i, slots);
                slot.HazardEvt = (EventController.HazardEvent)i;
                slot.Text = Make.Text("Text", slot.transform);
                slot.Jauge = Make.Ui<Image>("Jauge", slot.transform);
                slot.Background = slot.gameObject.AddComponent<Image>();
                slot.NormalBg = Color.gray;
                slot.ActivatedBg = Color.red;
                HazardGauge.CommandDiplay.Add(slot);
            }
            // The message text is resolved once at build time, in the current locale. It has no
            // parent and becomes a prefab, not a live child.
            TMP_Text message = Make.Text("RevengeMessage", null, new LocalizedString("MainUI", "TWITCH_REVENGE_ACTIVATED").GetLocalizedString());
            HazardGauge.PrefabMessage = Make.Prefab(message).gameObject;
            HazardGauge.UIToDisable = new List<GameObject> { Hud };
            RessourceManager ressources = Managers.GetComponentInChildren<RessourceManager>();
            // Only the ration and fruit entries of the resource manager's list are handed to the
            // gauge.
            HazardGauge.Ressources = ressources.RessourceList.Where(r => r.Type == RESSOURCES.RATION || r.Type == RESSOURCES.FRUIT).ToList();
        }
    }
}

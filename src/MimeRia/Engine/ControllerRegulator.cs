using System.Collections.Generic;
using UnityEngine;
using EasyButtons;
using MimeRia.Room;

namespace MimeRia.Engine
{
    public class ControllerRegulator : ControllerCorridorEngine
    {
        private ControllerGenerator _refReactor;
        /// <summary>
        /// Reads the seismic suppressor bonus key, not an electrolyser value.
        /// </summary>
        public string PerformancePercent => EquilibrageManager.Value<float>(BalancingKey.UPG_SEISMIC_SUPPRESSOR_ENHANCED_PROTECTION_BONUS).ToString("F2");

        public override void InstallEngine()
        {
            // The reactor must be cached before the base install runs and before Regulate first
            // fires.
            _refReactor = Singleton<StationManager>.Access.RefReactor;
            base.InstallEngine();
            // Runs Regulate immediately and then once per second for as long as this component is
            // enabled.
            InvokeRepeating(nameof(Regulate), 0, 1);
        }

        private void Regulate()
        {
            // When powered, only rooms below full oxygen are touched, so the powered share is split
            // among them alone.
            List<RoomController> rooms = Singleton<StationManager>.Access.InstalledRooms.FindAll(s => s.Oxygen.Value < 100);

            if (_refReactor.Power.Value)
            {
                foreach (var room in rooms)
                {
                    // Powered: one electrolyser power per second is shared out; power 12 over 3
                    // rooms gives 4 each, clamped to 0–100. When no room is below 100 the loop
                    // body never runs, so the zero count is never divided by.
                    room.Oxygen.AddWithBorn((1f * EquilibrageManager.Value<float>(BalancingKey.INT_ELECTROLYSER_POWER)) / rooms.Count, 0f, 100f);
                }
            }
            else
            {
                foreach (var room in Singleton<StationManager>.Access.InstalledRooms)
                {
                    // Unpowered: every installed room loses the full malus, not a share, clamped
                    // at 0.
                    room.Oxygen.AddWithBorn((-1f * EquilibrageManager.Value<float>(BalancingKey.INT_ELECTROLYSER_MALUS)), 0f, 100f);
                }
            }
        }
    }
}

/*
 * Reports seismic protection. Protection adds the base suppressor power to one bonus per installed
 * enhanced-protection upgrade, so a base of 10 with two installed upgrades and a bonus of 5 gives
 * 20. Two string properties format the upgrade's bonus and the count of avoided breaches.
 */
using UnityEngine;
using EasyButtons;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine.Events;
using MimeRia.Seism;
using System.Linq;

namespace MimeRia.Engine
{
    public class ControllerProtector : ControllerEngine
    {

        public Menace Menace;

        public float Protection()
        {
            return EquilibrageManager.Value<float>(BalancingKey.INT_SEISMIC_SUPPRESSOR_PROTECTION_POWER)
                + Upgrades.Count(u => u.Type == UPGRADE.ENHANCED_PROTECTION && u.Installed) * EquilibrageManager.Value<float>(BalancingKey.UPG_SEISMIC_SUPPRESSOR_ENHANCED_PROTECTION_BONUS);
        }

        public string UpgradeRedution => Upgrades.Find(u => u.Type == UPGRADE.ENHANCED_PROTECTION).InstallBonus.ToString("F2");

        public string NumberBreachDefended => Singleton<WallManager>.Access.NumberBreachAvoid.Value.ToString("F0");
    }
}

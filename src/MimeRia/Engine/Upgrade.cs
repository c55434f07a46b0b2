using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace MimeRia.Engine
{
    /// <summary>
    /// upgrade for an engine
    /// </summary>
    [System.Serializable]
    public class Upgrade
    {
        /// <summary>
        /// type of the upgrade
        /// </summary>
        public UPGRADE Type;

        /// <summary>
        /// name of the upgrade
        /// </summary>
        public string Name { get => LocalizationManager.Translate("Upgrades", $"{Interactable.ToString()}_{Type.ToString()}_NAME",RefController); }
        /// <summary>
        /// desription of the upgrade
        /// </summary>
        public string Description { get => LocalizationManager.Translate("Upgrades", $"{Interactable.ToString()}_{Type.ToString()}_DES", RefController); }
        /// <summary>
        /// icon of the upgrade
        /// </summary>
        public Sprite Symbol { get => IconeManager.Icone("ICON_UPG_" + Interactable.ToString() + "_" + Type.ToString()); }
        /// <summary>
        /// gameobject of the upgrade build
        /// </summary>
        public GameObject Representation; 

        /// <summary>
        /// bonus granted by the upgrade
        /// </summary>
        public float InstallBonus { get => EquilibrageManager.Value<float>("UPG_" + Interactable.ToString() + "_" + Type.ToString()+"_BONUS"); }

        /// <summary>
        /// time to process the installation in second
        /// </summary>
        public int InstallLength { get => EquilibrageManager.Value<int>("UPG_" + Interactable.ToString() + "_" + Type.ToString() + "_INSTALLATION_LENGTH"); }
        /// <summary>
        /// cost of the installation
        /// </summary>
        public Dictionary<RESSOURCES, float> InstallCost { get => EquilibrageManager.GetCost("UPG_" + Interactable.ToString() + "_" + Type.ToString()); }
        /// <summary>
        /// skill needed to complete the installation faster
        /// </summary>
        public SKILL InstallSkill { get => EquilibrageManager.Value<SKILL>("UPG_" + Interactable.ToString() + "_" + Type.ToString() + "_SKILL"); }
        /// <summary>
        /// impact of skill increment in second
        /// </summary>
        public int InstallSkillImpact { get => EquilibrageManager.Value<int>("UPG_" + Interactable.ToString() + "_" + Type.ToString() + "_SKILL_IMPACT"); }

        /// <summary>
        /// index of upgrade needed to install this upgrade
        /// </summary>
        public List<int> UpgradeIndexRequirement;
        /// <summary>
        /// interactable that this bonus is meant for
        /// </summary>
        public INTERACTABLE Interactable { get => RefController.Kind; }

        /// <summary>
        /// progression of the installation
        /// </summary>
        public CustomFloat Progression;
        /// <summary>
        /// controller owning the upgrade
        /// </summary>
        [HideInInspector]public ControllerEngineUpgrade RefController;
        /// <summary>
        /// action unlocked on completion
        /// </summary>
        public int UnlockActionNb = -1;
        /// <summary>
        /// is it installed
        /// </summary>
        public bool Installed { get => Progression.Value == 100; }
        /// <summary>
        /// if there is enough ressources to install it
        /// </summary>
        public bool EnoughRessources { get => !InstallCost.Any(v => Singleton<RessourceManager>.Access.RessourceValue(v.Key) < v.Value); }

        /// <summary>
        /// installaiton status changed
        /// </summary>
        public System.Action OnInstalled;
    }
}

// The crew designs (the game's CharDesignData assets) that a scene puts in DataManager.CharData.
// Each design is a file under src/Resources/Crew/ holding the asset's data (voice, stats, skills);
// its art (sprites) is a blank placeholder. Like assets, the designs are loaded once and shared.
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using UnityEngine;

namespace Player
{
    public static class CrewDesigns
    {
        private static List<CharDesignData> designs;

        /// <summary>Every design, in the order of their files.</summary>
        public static List<CharDesignData> All
        {
            get
            {
                if (designs == null)
                {
                    designs = Resources.LoadAll<TextAsset>("Crew").OrderBy(f => f.name, StringComparer.Ordinal).Select(Read).ToList();
                }
                return designs;
            }
        }

        /// <summary>The roster as DataManager.CharData holds it: every design, the first three picked
        /// (the crew a new game takes until the player picks another in the survivor panel).</summary>
        public static List<DataManager.GameCharDataSave> CharData()
        {
            return All.Select((d, i) => new DataManager.GameCharDataSave { CharSO = d, SelectedForGame = i < 3 }).ToList();
        }

        private static CharDesignData Read(TextAsset file)
        {
            CharDesignData design = ScriptableObject.CreateInstance<CharDesignData>();
            JsonUtility.FromJsonOverwrite(file.text, design);
            design.name = design.Stats.FirstName + design.Stats.Name;
            string art = "Crew/" + design.name + "/";
            design.CharacterSpriteUI = Resources.Load<Sprite>(art + "UI");
            design.CharSpriteWithEva = Resources.Load<Sprite>(art + "WithEva");
            design.CharacterSpritePortrait = Resources.Load<Sprite>(art + "Portrait");
            design.CharacterSpriteBioSpritePortrait = Resources.Load<Sprite>(art + "BioPortrait");
            design.FlagBioSprite = Resources.Load<Sprite>(art + "Flag");
            design.IVASpriteEquipment = Resources.Load<Sprite>(art + "IVAEquipment");
            design.EVASpriteEquipment = Resources.Load<Sprite>(art + "EVAEquipment");
            return design;
        }
    }
}

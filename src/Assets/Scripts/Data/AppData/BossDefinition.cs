/*
 * One league boss from the title data: its name, level, country, character and the crowns beating
 * it gives (0 means the wrapper's general value).
 */
using System;
using Assets.Scripts.Data.Character;

namespace Assets.Scripts.Data.AppData
{
    [Serializable]
    public class BossDefinition
    {
        public string Name;
        public int Lvl;
        public int RewardCrowns;
        public string Country;
        public CharacterSettingsWithLvls Character;
    }
}

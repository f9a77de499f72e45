using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab.Data;
using PlayFab;
using PlayFab.ClientModels;
using System;

namespace Assets.Scripts.Playfab {
    /// <summary>
    /// Plain serializable data holders. Field names are the serialized keys, so renaming one stops
    /// existing data from filling it.
    /// </summary>
    [System.Serializable]
    public class CardRarityStats {
        public int RT;
        public int ML;
        public int BQ;
        public int BCP;
        public int[] AI;
        public int[] DI;
        public int[] GI;
        public int[] MI;
        public int[] CCI;
        public int[] XPAdd;
    }
    /// <summary>
    /// Same rule as CardRarityStats: keep the field names unchanged, since serialized values are
    /// matched to them by name.
    /// </summary>
    [System.Serializable]
    public class CardStatsGeneral {

        public int PMS;
        public int OMS;
        public int DVf1S;
        public int CBfL2;
        public int CBfL5;
        public int BL5CI;
        public int AL5CI;
        public int UtLN;        
        public float[] AM;
        public float[] DM;
        public float[] MM;
        public float[] GM;
        public int[] LCP;
        public int[] CardSlotLevelUnlock;
        public int[] ActiveCardLevelUnlock;
        public float LevelIncrement;
        public float SpdMin;
        public float SpdMax;
        public float JmpMin;
        public float JmpMax;
        public float AttMin;
        public float AttMax;
        public float LvlAdd;        
    }
}

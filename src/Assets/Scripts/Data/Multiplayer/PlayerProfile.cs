/*
 * Tracks a player's XP and derives the level from the shared ascending threshold table XPOnLevel.
 * Assigning XP recalculates the level, records every level gained into a pending list and fires
 * the level signal and then the XP signal. LoadXP sets XP and level without signals and without
 * recording gains, for restoring saved state. Each pending level stays until SubscribeLevel
 * removes it. ActualLeague is resolved lazily from PlayfabManager crowns the first time it is read
 * while unset.
 */
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Data.Multiplayer
{
    public class PlayerProfile
    {
        public List<CurrencyAmount[]> LevelRewards;

        /// <summary>
        /// XPOnLevel[i] is the least XP for level i+1, per CalcLevel, and is shared by all
        /// profiles; it must be set before any level calculation.
        /// </summary>
        public static int[] XPOnLevel { get; set; }
        public int XP
        {
            get { return _xp; }
            // The level is recalculated before XP listeners are told, so handlers of
            // SignalOnXPChanged already see the new Level; SignalOnLevelChanged fires first.
            set
            {
                _xp = value;
                
                ReCalcLevel();
                
                if (SignalOnXPChanged != null)
                {
                    SignalOnXPChanged.Dispatch(value);
                }
            }
        }

        public int Level
        {
            get { return _level; }
        }
        
        public int LastKilledBoss = -1;

        public int WinningStreak;
        public int LosingStreak;
        
        private int _level = 1;
        private int _xp;

        /// <summary>
        /// Levels gained through the XP setter that SubscribeLevel has not yet removed, kept in the
        /// order they were added.
        /// </summary>
        private List<int> _unsubscribeLevelsUp;

        private readonly strange.extensions.signal.impl.Signal<int> _signalOnXPChanged =
            new strange.extensions.signal.impl.Signal<int>();
        public strange.extensions.signal.impl.Signal<int> SignalOnXPChanged { get { return _signalOnXPChanged; } }
        
        private readonly strange.extensions.signal.impl.Signal<int> _signalOnLevelChanged =
            new strange.extensions.signal.impl.Signal<int>();
        public strange.extensions.signal.impl.Signal<int> SignalOnLevelChanged { get { return _signalOnLevelChanged; } }
        
        public uint ValueToDateInUSD { get; set; }
        
        private int _actualLeague = -1;

        public int ActualLeague
        {
            get
            {
                // -1 marks the league as unset, so the first read computes it from the current
                // crown count.
                if (_actualLeague == -1)
                {
                    SetLeague(Singleton<PlayfabManager>.Instance.Crowns);
                }
                return _actualLeague;
            }
            set
            {
                _actualLeague = value;
            }
        }

        public static int GetLevelByXP(int xp)
        {
            return CalcLevel(xp);
        }

        /// <summary>
        /// For lvl 0 or below this returns 0; otherwise it is the threshold of the level below.
        /// With XPOnLevel {100,250,500}, level 2 gives XPOnLevel[1] = 250.
        /// </summary>
        public int GetMinXPAtLevel(int lvl)
        {
			int currXP;
			
            if(lvl > 0)
            {
                currXP = XPOnLevel[lvl - 1];
            }
            else
            {
                currXP = 0;
            }
            return currXP;
        }
        /// <summary>
        /// The upper bound of level lvl is the entry that starts the next level; lvl must be below
        /// XPOnLevel.Length.
        /// </summary>
        public int GetMaxXPAtLevel(int lvl)
        {
            return XPOnLevel[lvl];
        }
        public float GetProgressInLevel()
        {
            if (XPOnLevel == null || XPOnLevel.Length < 1) return 0;
            if (_level >= XPOnLevel.Length) return 1;
            // Fraction of the way from this level's threshold to the next one. With XPOnLevel
            // {100,250,500}, XP 300 and level 2, this gives (300-250)/(500-250) = 0.2.
            return ((float)XP - GetMinXPAtLevel(_level)) / (XPOnLevel[_level] - GetMinXPAtLevel(_level));
        }
        public CurrencyAmount[] GetLevelReward(int lvl)
        {
            // Level 1 maps to index 0, and any out-of-range level is clamped to the first or last
            // reward set.
            lvl = Mathf.Clamp (lvl-1, 0 , LevelRewards.Count-1);
            
            return LevelRewards[lvl];
           
        }
        
        public void LoadXP(int XP)
        {
            _xp = XP;
            // No signals are fired and no pending levels are recorded.
            _level = CalcLevel();
        }

        private void ReCalcLevel()
        {
            int newLevel = CalcLevel();

            // Only a rise is acted on; lowering XP through the setter leaves _level as it was.
            if (newLevel > _level)
            {
                if (_unsubscribeLevelsUp == null)
                {
                    _unsubscribeLevelsUp = new List<int>();
                }

                // Every level skipped is recorded. Going from level 2 to level 5 adds 3, 4 and 5.
                for (int i = 1; i <= (newLevel-_level); i++)
                {
                    _unsubscribeLevelsUp.Add(_level + i);
                }

                _level = newLevel;
                SignalOnLevelChanged.Dispatch(_level);
            }
        }

        internal void SetLeague(int crowns)
        {
            _actualLeague = MultiplayerLeaguesManager.Instance.GetUserLastUnlockedSeason(crowns);
        }

        private int CalcLevel()
        {
            return CalcLevel(_xp);
        }
        
        /// <summary>
        /// Counts the leading thresholds the XP meets and stops at the first one it misses. With
        /// {100,250,500}, XP 260 gives 2 and XP 50 gives 0.
        /// </summary>
        private static int CalcLevel(int xp)
        {
            int returnValue = 0;

            for (int i = 0; i < XPOnLevel.Length; i++)
            {
                if (xp >= XPOnLevel[i])
                {
                    returnValue = i + 1;
                }
                else
                {
                    break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the earliest recorded pending level, or -1 if there are none.
        /// </summary>
        public int FirstUnsubscribeLevel()
        {
            if (_unsubscribeLevelsUp != null && _unsubscribeLevelsUp.Count > 0)
            {
                return _unsubscribeLevelsUp[0];
            }

            return -1;
        }

        public int NumUnsubscribeLevels()
        {
            return _unsubscribeLevelsUp == null ? 0 : _unsubscribeLevelsUp.Count;
        }

        /// <summary>
        /// Removes one occurrence of the level and reports whether it was pending.
        /// </summary>
        public bool SubscribeLevel(int level)
        {
            return _unsubscribeLevelsUp != null && _unsubscribeLevelsUp.Remove(level);
        }
        
    }
}

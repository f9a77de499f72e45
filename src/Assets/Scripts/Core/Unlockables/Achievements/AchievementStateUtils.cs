using Assets.Scripts.Core.Saving;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Core.Unlockables.Achievements
{
    public class AchievementStateUtils
    {
        private JSDataStorage<AchievementStatesSO> _achievementStates;

        public AchievementStateUtils()
        {
            _achievementStates = new JSDataStorage<AchievementStatesSO>("_ach", "uspech");
        }

        public void SaveUnlocked(List<IAchievement> unlockedAchievements)
        {
            AchievementState[] unlockedToSave = new AchievementState[unlockedAchievements.Count];
            for(int i = 0; i < unlockedToSave.Length; i++)
            {
                IAchievement achievement = unlockedAchievements[i];
                // Only unlocked achievements are stored, so this flag is always true.
                unlockedToSave[i] = new AchievementState(achievement.ID, true, achievement.Claimed);
            }
            // Replaces the whole stored list, so pass every unlocked achievement, not only new
            // ones.
            _achievementStates.Data.States = unlockedToSave;
            _achievementStates.Save();
        }

        public void LoadUnlocked(Action<string, bool> unlockCallback)
        {
            if (unlockCallback == null) return;

            AchievementState[] unlocked = _achievementStates.Data.States;
            // Nothing saved yet, nothing to restore.
            if (unlocked == null) return;
            for(int i = 0; i < unlocked.Length; i++)
            {
                AchievementState state = unlocked[i];
                // Being stored implies unlocked, so only the claimed flag is passed.
                unlockCallback(state.ID, state.Claimed);
            }
        }
    }
}

/*
 * Builds the AI opponent's queue of power controllers for a match. It picks perks allowed by the
 * current opponent's league and shuffles them. It then takes a random number of slots near the
 * player's unlocked slot count and gives each perk a random level around the player's average
 * upgrade level. The opponent is wired as the right-side player, defending the right goal.
 */
using System.Collections.Generic;
using System.Linq;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Playfab;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    public class IngamePowersContainerOpponent : AIngamePowersContainer<APowerController>
    {
        public override void InitializeAvailablePerks(MatchManager matchManager, IngamePowersManager ingamePowersManager)
        {
            _availablePerks = new Queue<APowerController>();

            var numSlots = GetNumOfSlots();
            var unlockedPerks = GetUnlockedPerks();
            // Ordering by a fresh random key per element shuffles the list. Take then keeps at
            // most numSlots perks, fewer if fewer are unlocked.
            var randomPerksSet = unlockedPerks.OrderBy(perk => UnityEngine.Random.Range(0f, 1f)).Take(numSlots)
                .ToList();
            // Integer division: 7 upgrades over 3 unlocked perks gives an average of 2.
            var averageLvl = CampaignGlobalData.NumPerkUpgradesBought / unlockedPerks.Count;

            foreach (var perkDef in randomPerksSet)
            {
                var generatedLevel = GenerateLevel(perkDef, averageLvl);

                var powerController = InstantiatePowerPrefab(perkDef, generatedLevel, matchManager, ingamePowersManager);
                _availablePerks.Enqueue(powerController);
            }
        }

        protected override PlayerController GetOwner(MatchManager matchManager) => matchManager.PlayerRightController;

        protected override PlayerController GetOpponent(MatchManager matchManager) => matchManager.PlayerLeftController;

        protected override BrankaController GetOwnerGoal(MatchManager matchManager) => matchManager.BrankaRight;

        protected override BrankaController GetOpponentGoal(MatchManager matchManager) => matchManager.BrankaLeft;

        private List<PerkDefinition> GetUnlockedPerks()
        {
            // The opponent's league index is derived from their crown points and acts as the perk
            // unlock level.
            var opponentLeagueLevel =
                MultiplayerLeaguesManager.Instance.GetLeagueIndexByCrowns(MultiplayerData.CurrentOpponent.MPPoints);

            var list = PerkDefinition.GetAllPerksIDs();
            var availablePerkDefs = new List<PerkDefinition>();

            foreach (var perkId in list)
            {
                var perkDef = PerkDefinition.GetCardDefinition(perkId);
                // A perk counts as unlocked when its required level is at or below the league
                // index.
                if (perkDef.AvailableFromLvl <= opponentLeagueLevel)
                    availablePerkDefs.Add(perkDef);
            }

            return availablePerkDefs;
        }

        private static int GetNumOfSlots()
        {
            var lastUnlockedPowersIndex =
                Singleton<LeveledCardPresets>.Instance.GetLastUnlockedPerkSlotIndex();
            // The int overload of Random.Range excludes its maximum, so the result is uniform over
            // [max(0, n - 2), n]. For last index 2, n is 3 and the result is 1, 2 or 3.
            var numSlots = lastUnlockedPowersIndex + 1;

            var minNumSlots = Mathf.Max(0, numSlots - 2);
            return Random.Range(minNumSlots, numSlots + 1);
        }

        private int GenerateLevel(PerkDefinition perkDef, int averageLvl)
        {
            // The level range is [max(1, avg - 2), max(min, avg + 1 - rarity)], with both ends
            // inclusive. For avg 5 and rarity 1: min 3, max 5, giving 3 to 5. Higher rarity lowers
            // the top, but never below min.
            var minLevel = Mathf.Max(1, averageLvl - 2);
            var maxLevel = Mathf.Max(minLevel, averageLvl + 1 - (int)perkDef.Rarity);
            return Random.Range(minLevel, maxLevel + 1);
        }
    }
}

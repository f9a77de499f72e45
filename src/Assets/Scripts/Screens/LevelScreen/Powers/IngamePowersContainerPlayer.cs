/*
 * Builds the local player's queue of power controllers from their equipped perk slots, in slot
 * order. It uses each card's own level and pairs every controller with its card. The player is
 * wired as the left-side player, defending the left goal.
 */
using System.Collections.Generic;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    public class IngamePowersContainerPlayer : AIngamePowersContainer<PowerControllerWithCard>
    {
        public override void InitializeAvailablePerks(MatchManager matchManager, IngamePowersManager ingamePowersManager)
        {
            _availablePerks = new Queue<PowerControllerWithCard>();

            foreach (var perkId in CampaignGlobalData.GetPerkSlotIDArray())
            {
                var cardData = PerkCard.GetCachedCard(perkId);
                // Skips empty slots and perks with no cards left. The queue only ever holds perks
                // the player can actually spend.
                if (cardData == null || cardData.Data.NumOfCardsOwned <= 0) continue;

                var powerController = InstantiatePowerPrefab(cardData.Definition, cardData.Data.Level, matchManager,
                    ingamePowersManager);
                // The card is kept with its controller so the caller knows which card the
                // activation belongs to.
                _availablePerks.Enqueue(new PowerControllerWithCard {PerkCard = cardData, PowerController = powerController});
            }
        }

        protected override PlayerController GetOwner(MatchManager matchManager) => matchManager.PlayerLeftController;

        protected override PlayerController GetOpponent(MatchManager matchManager) => matchManager.PlayerRightController;

        protected override BrankaController GetOwnerGoal(MatchManager matchManager) => matchManager.BrankaLeft;

        protected override BrankaController GetOpponentGoal(MatchManager matchManager) => matchManager.BrankaRight;
    }
}

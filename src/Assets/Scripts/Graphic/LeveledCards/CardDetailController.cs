/*
 * The album's detail panel for the card in focus. DisplayCard gets the selected character's card,
 * hat and accessory with one of them swapped for the highlighted card, and the album tab that says
 * which of the three is in focus. The avatar wears the hat and accessory; name, level, rarity and
 * card progress are those of the card in focus; each stat row shows the total of all three at
 * their levels, with the gain the next upgrade of the card in focus would add once it is ready.
 * Each stat bar layers the total, the total after the next upgrade, the total at the card's
 * highest level, and the part the other two cards give. PlayUpgradeEndAnimation redraws after an
 * upgrade and tells how long its animation runs.
 */
using Assets.Scripts.Data.Character;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Screens.AlbumScreen;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Assets.Scripts.Objects.LeveledCards.CardUpgradeConstants;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class CardDetailController : MonoBehaviour
    {
        public PlayerAvatarController AvatarController;
        public TextMeshProUGUI NameText;
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI PowerText;
        public Localize RarityText;
        public Image RarityRibbon;
        public CardProgressBar CardsProgressBar;

        [Header("Stats")]
        public CardDetailStat Attack;
        public CardDetailStat Speed;
        public CardDetailStat Jump;
        public CardStatProgressBar AttackBar;
        public CardStatProgressBar SpeedBar;
        public CardStatProgressBar JumpBar;

        [Header("Upgrade")]
        public Animator Animator;
        public string UpgradeEndTrigger = "UpgradeEnd";
        /// <summary>
        /// Seconds the upgrade-end animation runs; PlayUpgradeEndAnimation returns it.
        /// </summary>
        public float UpgradeEndAnimationTime = 1f;

        private CharacterCard _card;
        private HatCard _hat;
        private AccessoryCard _accessory;
        private AlbumTab _tab;

        /// <summary>
        /// A hat or accessory tab whose card has no definition, or is the "Undefined" placeholder
        /// card, puts the character in focus.
        /// </summary>
        public void DisplayCard(CharacterCard card, HatCard hat, AccessoryCard accessory, AlbumTab albumTab)
        {
            _card = card;
            _hat = hat;
            _accessory = accessory;
            _tab = albumTab;

            ICard focusedCard = GetFocusedCard();
            IHasLeveledStats focusedDefinition = (IHasLeveledStats)focusedCard.IDefinition;

            if (AvatarController != null)
            {
                HatID hatID = hat != null ? hat.ID : HatID.None;
                AccessoryID accessoryID = accessory != null ? accessory.ID : AccessoryID.None;
                AvatarController.SetPlayer(card.Definition.AvatarDefinition, hatID, accessoryID);
            }

            if (NameText != null)
            {
                NameText.text = focusedCard.IDefinition.GetLocalizedName();
            }

            if (LevelText != null)
            {
                LevelText.text = focusedCard.IData.Level.ToString();
            }

            if (RarityText != null)
            {
                RarityText.Term = LeveledCardPresets.Instance.GetPlayerRarityTerm(focusedCard.IDefinition.Rarity).Term;
            }

            if (RarityRibbon != null)
            {
                RarityRibbon.color = LeveledCardPresets.Instance.GetBackgroundColor(focusedCard.IDefinition.Rarity);
            }

            if (CardsProgressBar != null)
            {
                if (IsUpgradable(focusedCard))
                {
                    CardsProgressBar.SetupProgressBar(focusedCard.IData.NumOfCardsOwned, GetNeededCardsForLevelUpgrade(focusedCard.IData.Level + 1), true);
                }
                else
                {
                    CardsProgressBar.SetProgressBarToMax();
                }
            }

            // Totals of all three cards, and the share of the two not in focus.
            FootballLevelStatsNormalized focusedStats = GetFootballLevelStatsNormalized(focusedDefinition, focusedCard.IData.Level);
            FootballLevelStatsNormalized total = GetFootballLevelStatsNormalized(card.Definition, card.Data.Level)
                                                 + GetEquipmentStats(hat)
                                                 + GetEquipmentStats(accessory);
            FootballLevelStatsNormalized others = total - focusedStats;

            FootballLevelStatsNormalized next = total;
            if (IsUpgradable(focusedCard))
            {
                next = others + GetFootballLevelStatsNormalized(focusedDefinition, focusedCard.IData.Level + 1);
            }
            FootballLevelStatsNormalized max = others + GetFootballLevelStatsNormalized(focusedDefinition, GetMaxLevel(focusedCard.IDefinition));

            // The gain is shown only while the next upgrade can be bought.
            bool showGain = IsReadyToUpgrade(focusedCard);

            SetStat(Attack, AttackBar, total.Attack, next.Attack, max.Attack, others.Attack, showGain);
            SetStat(Speed, SpeedBar, total.Speed, next.Speed, max.Speed, others.Speed, showGain);
            SetStat(Jump, JumpBar, total.Jump, next.Jump, max.Jump, others.Jump, showGain);

            if (PowerText != null)
            {
                PowerText.text = total.TotalPower.ToString();
            }
        }

        /// <summary>
        /// Starts the upgrade-end animation, redraws the card shown last with its new level and
        /// returns the animation's length in seconds.
        /// </summary>
        public float PlayUpgradeEndAnimation()
        {
            if (Animator != null)
            {
                Animator.SetTrigger(UpgradeEndTrigger);
            }

            if (_card != null)
            {
                DisplayCard(_card, _hat, _accessory, _tab);
            }

            return UpgradeEndAnimationTime;
        }

        private ICard GetFocusedCard()
        {
            switch (_tab)
            {
                case AlbumTab.Hat:
                    if (IsShownCard(_hat))
                        return _hat;
                    break;
                case AlbumTab.Accessory:
                    if (IsShownCard(_accessory))
                        return _accessory;
                    break;
            }
            return _card;
        }

        private static bool IsShownCard(ICard card)
        {
            return card != null && card.IDefinition != null && !card.StringID.Equals("Undefined");
        }

        /// <summary>
        /// An empty slot, or a card with no definition, adds nothing.
        /// </summary>
        private static FootballLevelStatsNormalized GetEquipmentStats(HatCard hat)
        {
            if (hat == null)
                return new FootballLevelStatsNormalized(0, 0, 0);
            return GetFootballLevelStatsNormalized(hat.Definition, hat.Data.Level);
        }

        private static FootballLevelStatsNormalized GetEquipmentStats(AccessoryCard accessory)
        {
            if (accessory == null)
                return new FootballLevelStatsNormalized(0, 0, 0);
            return GetFootballLevelStatsNormalized(accessory.Definition, accessory.Data.Level);
        }

        private static void SetStat(CardDetailStat stat, CardStatProgressBar bar, int total, int next, int max, int others, bool showGain)
        {
            if (stat != null)
            {
                stat.SetTotalValue(total);
                stat.SetAddition(showGain ? next - total : 0);
            }

            if (bar != null)
            {
                bar.SetupProgressBar(total, max, next, others);
            }
        }
    }
}

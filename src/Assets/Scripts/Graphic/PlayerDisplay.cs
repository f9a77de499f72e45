/*
 * Fills a card panel from a card offer. It looks up the card definition by ID and returns, leaving
 * the panel unchanged, when none is found. It then sets the title term, a rarity tint on the count
 * and the card image, the rarity text, the bought count, the linked card and the first ability's
 * sprite. Each target is optional.
 */
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using I2.Loc;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
    public class PlayerDisplay : MonoBehaviour
    {
        public Localize Title;
        public TextMeshProUGUI RarityText;
        public TextMeshProUGUI NumOfCards;
        public Image CardsImage;
        public PlayerCardController PlayerCardController;
        public Image Ability1Image;
        public Image Ability2Image;

        public void SetPlayer(CardOffer player)
        {
            var card = LeveledCardPresets.Instance.GetCardDefinition(player.cardID);
            if (card == null) return;

            // One rarity color drives both the count text and the card image tint.
            var color = LeveledCardPresets.Instance.GetBackgroundColor(card.Rarity);

            if (Title)
            {
                Title.Term = card.NameTerm;
            }

            if (NumOfCards)
            {
                // Lerping halfway to white lightens the rarity color; for example, (0.2, 0.4, 0.8)
                // becomes (0.6, 0.7, 0.9).
                NumOfCards.color = Color.Lerp(color, Color.white, 0.5f);
                // Shows how many have been bought, not how many remain.
                NumOfCards.text = player.numBought.ToString();
            }
            
            if (CardsImage)
            {
                CardsImage.color = color;
            }

            if (RarityText != null)
            {
                // The translation is resolved into plain text for the current language now, while
                // Title keeps a localization term.
                RarityText.text = LeveledCardPresets.Instance.GetPlayerRarityTerm(card.Rarity).GetTranslation();
            }

       
            if (PlayerCardController)
            {
                PlayerCardController.LinkCard(player.cardID);
            }

            if (Ability1Image)
            {
                // Index 0 selects the card's first ability sprite.
                Ability1Image.sprite = Singleton<LeveledCardPresets>.Instance.GetAbilitySprite(card, 0);
            }
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Core;

namespace Assets.Scripts.Graphic
{
    /// <summary>
    /// Every UI field is optional; unassigned ones are skipped.
    /// </summary>
    public class PlayerDisplay : MonoBehaviour
    {
        public Text Title;
        public Localize Rarity;
        public Text NumOfCards;
        public Image CardsImage;
        public PlayerAvatarController AvatarController;
        public Image Ability1Image;
        public Image Ability2Image;

        //--------------------------------------------------------------------
        public void SetPlayer(CardOffer player)
        {
            // An unknown card id returns early and leaves whatever the view showed before
            // unchanged.
            var playerData = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(player.cardID);
            if (playerData == null)
                return;


            // Title
            if (Title)
            {
                Title.text = playerData.AliasName;
            }

            // Rarity
            if (Rarity)
            {
                Rarity.Term = Singleton<LeveledCardPresets>.Instance.GetPlayerRarityTerm(playerData.RarityTag).Term;
            }

            // Color
            var backgroundColor = Singleton<LeveledCardPresets>.Instance.GetBackgroundColor(playerData.RarityTag);

            // Num
            if (NumOfCards)
            {
                // Shows the bought count, e.g. 3 becomes "x3", tinted with the same rarity colour
                // as the background.
                NumOfCards.text = "x" + player.numBought;
                NumOfCards.color = backgroundColor;
            }

            // Background
            if (CardsImage)
            {
                CardsImage.color = backgroundColor;
            }

            // Avatar Controller
            if (AvatarController)
            {
                AvatarController.SetPlayer(playerData.AvatarDefinition);
            }

            // Abilities
            if (Ability1Image)
            {
                // The ability icons read the avatar definition directly, so they are set even
                // without an avatar controller.
                Ability1Image.sprite = playerData.AvatarDefinition.ActiveAbilitySprite;
            }
            if (Ability2Image)
            {
                Ability2Image.sprite = playerData.AvatarDefinition.AbilitySprite;
            }




        }


    }

}

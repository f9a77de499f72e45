/*
 * Runs start-up bookkeeping on launch. It starts the PlayFab login and increments and saves the
 * app-open counter. On a save with no owned character cards, it grants 20 copies of the default
 * card and makes that card the selected character.
 */
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class GameInitialization : MonoBehaviour
    {
        private void Start()
        {
            global::DorlaVia.Server.Playfab.PlayfabManager.Instance.Login();

            // The count is saved right away, so it is kept even if the session ends soon after.
            GlobalData.ApplicationData.AppOpenCount++;
            GlobalData.ApplicationDS.Save();
            // Only a save with zero owned character cards enters here, so once the grant has
            // landed, later launches skip this branch.
            if (ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>.GetNumOfOwnedCards() == 0)
            {
                var cardsToAssign = new[]
                {
                    CardIDUtils.ToEnum(CardIDUtils.Default)
                };
                foreach (var card in cardsToAssign)
                {
                    ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>.AddCards(card, 20, true);
                }

                GlobalData.CampaignGlobalData.SelectedCharacter = new Character.CharacterSettings()
                {
                    CardID = CardIDUtils.ToEnum(CardIDUtils.Default)
                };
            }
        }
    }
}

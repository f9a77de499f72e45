using Assets.Scripts.Core;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Playfab {
    [Serializable]
    public class CardsDefinition { 
        public List<CardDef> Cards; 
        Dictionary<CardID, PlayerAvatarDefinition> avatars;
        /// <summary>
        /// Cards whose CardID has no avatar are logged and left out, so the list handed to the
        /// presets can be shorter than Cards.
        /// </summary>
        public void SetDef() {
            CreateDictAvatars();
            List<CardDefinition> cardsDef = new List<CardDefinition>();
            foreach (var cd in Cards) {
                CardDefinition cardDefin = cd.CreateDefinition();            
                if (avatars.ContainsKey(cardDefin.CardID))
                {
                    cardDefin.AvatarDefinition = avatars[cardDefin.CardID];
                    cardsDef.Add(cardDefin);
                }
                else
                {
                    UnityEngine.Debug.LogError("Avatar no define for: " + cardDefin.CardID);
                }            
            }
            Singleton<LeveledCardPresets>.Instance.SetNewCardsDefinitions(cardsDef.ToArray());
            Card.ClearCatchedCard(true);        
        }

        private void CreateDictAvatars() {
            Avatars avatars = Singleton<LeveledCardPresets>.Instance.AvatarsDefinition;
            this.avatars = new Dictionary<CardID, PlayerAvatarDefinition>();
            foreach (var avatarAndId in avatars.AvatarsForPlayers)
            {
                // When several entries share a CardId, the first one wins. Skipping the rest also
                // keeps Dictionary.Add from throwing on the duplicate key.
                if (this.avatars.ContainsKey(avatarAndId.CardId))
                {
                    continue;
                }
                this.avatars.Add(avatarAndId.CardId, avatarAndId.AvatarDefinition);
            }
        }
    }
}

using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Playfab.Data;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    public class LoadCardsFromServer : MonoBehaviour
    {
        /// <summary>
        /// Unity serializes these public fields, so the Inspector can edit them.
        /// </summary>
        public Avatars avatar;
        public List<CharacterCardDefinition> cards;
    }
}

/*
 * Asset with the art of every character card and piece of equipment: each card's avatar sprites,
 * the hat and accessory sprites with their offsets, the class (race) images and the special
 * ability sprites. LeveledCardPresets holds it; a server card is kept only when this asset has an
 * avatar for its ID (CardsDefinition.SetDef).
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    public class Avatars : ScriptableObject
    {
        public List<AvatarForPlayer> AvatarsForPlayers = new List<AvatarForPlayer>();
        public List<HatSpriteAndID> HatSprites = new List<HatSpriteAndID>();
        public List<AccessorySpriteAndID> AccessorySprites = new List<AccessorySpriteAndID>();

        /// <summary>
        /// One image for each PlayerClassTag after Undefined, in the enum's order.
        /// </summary>
        public Sprite[] RaceImage = new Sprite[0];

        public List<AbilitySpriteAndID> AbilitiesSprites = new List<AbilitySpriteAndID>();
        public List<AbilitySpriteAndID> PassiveAbilitiesSprites = new List<AbilitySpriteAndID>();
    }

    /// <summary>
    /// The avatar of one character card.
    /// </summary>
    [Serializable]
    public class AvatarForPlayer
    {
        public CharacterCardID CardId;
        public PlayerAvatarDefinition AvatarDefinition;
    }

    /// <summary>
    /// The sprite of one special ability action.
    /// </summary>
    [Serializable]
    public struct AbilitySpriteAndID
    {
        public Sprite Image;
        public SpecialAbilityAction AbilityID;
    }
}

/*
 * Inspector-editable pairing of a perk ID with its main sprite and a separate button sprite.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Utils.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    [System.Serializable]
    public struct PerkSpriteAndID
    {
        public Sprite Image;
        public Sprite ButtonImage;
        public PerkID PerkID;
    }
}

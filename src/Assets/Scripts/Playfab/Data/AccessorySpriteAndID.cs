/*
 * Inspector-editable pairing of an accessory ID with its sprite and a position offset.
 */
using Assets.Scripts.Data.Character;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    [System.Serializable]
    public struct AccessorySpriteAndID
    {
        public Sprite Image;
        public AccessoryID AccessoryID;
        public Vector3 PosOffset;
    }
}

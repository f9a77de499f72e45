/*
 * Inspector-editable pairing of a hat ID with its sprite and position offset.
 */
using Assets.Scripts.Data.Character;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    [System.Serializable]
    public struct HatSpriteAndID
    {
        public Sprite Image;
        public HatID HatID;
        public Vector3 PosOffset;
    }
}

/*
 * The parts clan badges are made of: the colours, the patterns and the symbols a badge picks by
 * index (BadgeShow wraps each index by the length of its array). A null pattern or symbol entry
 * stands for "none", and the badge hides that part.
 */
using UnityEngine;

namespace Assets.Scripts.Data.Multiplayer.Clan
{
    [CreateAssetMenu(fileName = "ClanFlagData", menuName = "DorlaVia/Clan/Clan Flag Data")]
    public class ClanFlagData : ScriptableObject
    {
        public Color[] Colors =
        {
            Color.white, Color.black, Color.red, Color.green, Color.blue, Color.yellow, Color.cyan, Color.magenta
        };

        public Sprite[] Patterns = new Sprite[1];

        public Sprite[] Symbols = new Sprite[1];
    }
}

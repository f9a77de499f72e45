// Stand-in for NGS's ClipSpriteController, a sprite renderer that draws only part of its sprite:
// it holds the sprite's size and the clipped fraction (no rendering here).
using UnityEngine;

namespace NGS
{
    public class ClipSpriteController : MonoBehaviour
    {
        public Vector2 SpriteSize = Vector2.one;

        /// <summary>The lowest visible fraction of the sprite's height (0 draws it whole).</summary>
        public float MinY;
    }
}

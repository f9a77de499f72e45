/*
 * Adds helpers that show a power's icon, and an optional overlay icon, on a player's effect sprite
 * renderers, and hide them again.
 */
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.Player;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    public abstract class APowerOnCharacter : APowerController
    {

        public Sprite OverlayIconSprite;

        /// <summary>
        /// Each renderer is changed only when both it and its sprite exist, so a power without an
        /// overlay sprite leaves the overlay renderer as it was.
        /// </summary>
        protected void ApplyVisualOnPlayer(PlayerController player)
        {
            if (player != null)
            {
                if (player.EffectSpriteRenderer != null && IconSprite != null)
                {
                    player.EffectSpriteRenderer.sprite = IconSprite;
                    player.EffectSpriteRenderer.enabled = true;
                }
                if (player.OverlayEffectSpriteRenderer != null && OverlayIconSprite != null)
                {
                    player.OverlayEffectSpriteRenderer.sprite = OverlayIconSprite;
                    player.OverlayEffectSpriteRenderer.enabled = true;
                }
            }
        }

        /// <summary>
        /// Uses the same checks as ApplyVisualOnPlayer, so it disables only the renderers that the
        /// apply step could have enabled. The sprites themselves are not cleared.
        /// </summary>
        protected void RemoveVisualFromPlayer(PlayerController player)
        {
            if (player != null)
            {
                if (player.EffectSpriteRenderer != null && IconSprite != null)
                {
                    player.EffectSpriteRenderer.enabled = false;
                }
                if (player.OverlayEffectSpriteRenderer != null && OverlayIconSprite != null)
                {
                    player.OverlayEffectSpriteRenderer.enabled = false;
                }
            }
        }
    }
}

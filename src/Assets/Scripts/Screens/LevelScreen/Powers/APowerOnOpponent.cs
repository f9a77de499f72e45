/*
 * Powers aimed at the opponent register themselves on the opponent and show their icon there. A
 * trail flies from the owner to the opponent's effect renderer.
 */
using Assets.Scripts.Objects.LeveledCards.Perks;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    public abstract class APowerOnOpponent : APowerOnCharacter
    {
        protected override void ApplyVisual()
        {
            base.ApplyVisual();

            ApplyVisualOnPlayer(Opponent);
            IngamePowersManager.CreateFlyTrail(Owner.transform.position, Opponent.EffectSpriteRenderer.transform, IconSprite);
        }

        protected override void RemoveVisual()
        {
            base.RemoveVisual();

            RemoveVisualFromPlayer(Opponent);
        }

        protected override void RegisterOnTarget()
        {
            // Makes IsOpponentWeakened on the other side report true while this power is
            // registered.
            Opponent.ActivePower = this;
        }
    }
}

/*
 * Base asset type for offer rules; each subclass answers CheckCondition from the current game
 * state.
 */
using UnityEngine;

namespace Assets.Scripts.Data.Offers
{
    public abstract class OfferCondition : ScriptableObject
    {
        public abstract bool CheckCondition();
    }
}

using System;
using UnityEngine;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// How one currency looks, set up on the Currency object in the inspector.
    /// </summary>
    [Serializable]
    public class CurrencyDefinition
    {
        public CurrencyID ID;
        public Sprite NormalSprite;
    }
}

using System;
using UnityEngine;

namespace Assets.Scripts.Core.Dough.Rewarding
{
    /// <summary>
    /// One reward of an offer as it is shown on an offer tile. CurrencyAmount is the amount for a
    /// currency reward.
    /// </summary>
    [Serializable]
    public class Reward
    {
        public RewardType.ID RewardType;
        public CurrencyAmount CurrencyAmount;
        public Sprite RewardSprite;
        public Color BackgroundColor = Color.white;
    }
}

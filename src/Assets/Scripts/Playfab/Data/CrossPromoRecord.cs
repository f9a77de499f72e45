/*
 * One promoted game of the cross promotion: its name (the id the reward is claimed under), where
 * the store page is and the coins the player gets for following it.
 */
using System;

namespace Assets.Scripts.Playfab.Data
{
    [Serializable]
    public class CrossPromoRecord
    {
        public string Name;
        public string Url;
        public int Reward;
    }
}

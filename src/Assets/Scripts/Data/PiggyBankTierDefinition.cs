using System;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// One piggy bank tier from the title data PiggyBank ("tiers", keyed by tier ID).
    /// </summary>
    [Serializable]
    public class PiggyBankTierDefinition
    {
        /// <summary>
        /// Store product that breaks a piggy bank of this tier.
        /// </summary>
        public string ProductID;

        /// <summary>
        /// Most coins the piggy bank holds; 0 means no limit, so it is never full.
        /// </summary>
        public int capacity;

        /// <summary>
        /// Days a full piggy bank may wait before it drops a tier; 0 means never.
        /// </summary>
        public int daysUntilLowerTier;
    }
}

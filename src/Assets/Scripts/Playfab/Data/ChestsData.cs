using System;
using System.Collections.Generic;

namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// The server's chest slot records as kept in the read-only data ChestSlotRewards.
    /// </summary>
    [Serializable]
    public class ChestsData
    {
        public List<ChestSlotReward> SlotRewards = new List<ChestSlotReward>();
    }
}

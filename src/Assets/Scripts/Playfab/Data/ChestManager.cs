/*
 * Keeps the server's chest slot records (ChestSlotReward) and mirrors them into the four chest
 * slots the views read (GlobalData.TruhlyData). The records arrive from the server as a whole list,
 * which replaces the previous one, so a caller holding the old list can still compare against it.
 * It also holds the versions of the chest timer data last taken from the server and the timer of
 * the instant-chests offer.
 */
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using DorlaVia.Timer;
using DorlaVia.Utils;

namespace Assets.Scripts.Playfab.Data
{
    public class ChestManager : Singleton<ChestManager>
    {
        public static string InstantChestsTimerID = "instantChests";

        /// <summary>
        /// Runs while the bought instant-chests (no chest timers) period lasts.
        /// </summary>
        public TimerController InstantChestsTimer;

        /// <summary>
        /// Version of the chest timer data (CHT) last applied; older server data is ignored.
        /// </summary>
        public uint ChestTimersVersion;

        /// <summary>
        /// Version of the instant-chests data last applied; older server data is ignored.
        /// </summary>
        public uint InstantChestsTimerVersion;

        private List<ChestSlotReward> _slotRewards = new List<ChestSlotReward>();

        public List<ChestSlotReward> SlotRewards
        {
            get { return _slotRewards; }
        }

        /// <summary>
        /// Null when the slot holds no record.
        /// </summary>
        public ChestSlotReward GetSlotReward(ChestSlotID slotID)
        {
            return _slotRewards.Find(r => r != null && r.SlotId == slotID);
        }

        /// <summary>
        /// Replaces the records with the given list (null counts as none).
        /// </summary>
        public void SetSlotRewards(List<ChestSlotReward> slotRewards)
        {
            _slotRewards = slotRewards ?? new List<ChestSlotReward>();
        }

        /// <summary>
        /// Puts each record's chest into its slot among the four ordinary slots and empties the
        /// slots that have no record. With showAsNew, a chest that arrives in an empty slot is
        /// flagged so its slot plays the new-chest animation.
        /// </summary>
        public void AddChestsToSlots(bool showAsNew)
        {
            for (ChestSlotID slotID = ChestSlotID.Slot1; slotID <= ChestSlotID.Slot4; slotID++)
            {
                Truhla truhla = GlobalData.TruhlyData.GetTruhlaBySlotID(slotID);
                ChestSlotReward slotReward = GetSlotReward(slotID);
                ChestID chestID = slotReward != null ? slotReward.ChestId : ChestID.Undefined;

                if (truhla.ChestID == chestID)
                {
                    continue;
                }

                // The flag is raised before Set, whose change signal redraws the slot.
                if (showAsNew && truhla.ChestID == ChestID.Undefined && chestID != ChestID.Undefined)
                {
                    truhla.NewFlag = true;
                }
                truhla.Set(chestID, ChestSecondaryID.Undefined);
            }
        }
    }
}

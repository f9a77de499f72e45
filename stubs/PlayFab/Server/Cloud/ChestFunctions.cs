// Stand-in internals (not a PlayFab API): cloud functions of the chest slots. The slots are kept in
// read-only data: ChestSlotRewards ({SlotRewards:[slot record]}, the JsonUtility form of the
// game's ChestsData) and CHT (the running timers, [{SlotId, StartTime, Duration}]), with the
// timers' version in internal data.
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    /// <summary>One chest slot as the game's ChestSlotReward reads it (enums as numbers).</summary>
    public class ChestSlotRecord
    {
        public int SlotId;
        public int ChestId;
        public int UT;
        public int StartTime;
        public int Duration;
        public List<ChestContent> Currs = new List<ChestContent>();
        public List<ChestContent> Cards = new List<ChestContent>();
        public List<ChestContent> Hats = new List<ChestContent>();
        public List<ChestContent> Accessories = new List<ChestContent>();
        public int Gift;
    }

    public class ChestContent
    {
        public string ID;
        public int Amount;
    }

    public class ChestSlotsRecord
    {
        public List<ChestSlotRecord> SlotRewards = new List<ChestSlotRecord>();
    }

    public class ChestTimerRecord
    {
        public int SlotId;
        public int StartTime;
        public int Duration;
    }

    public static class ChestFunctions
    {
        public const string SlotsKey = "ChestSlotRewards";
        public const string TimersKey = "CHT";
        public const string TimersVersionKey = "ChestTimersVersion";

        /// <summary>
        /// The slot records and timers as their read-only records ({Value, LastUpdated,
        /// Permission}; empty lists for a player who has none) and timersVersion.
        /// </summary>
        [CloudFunction("GetChestData")]
        public static object GetChestData(CloudContext c)
        {
            string version;
            c.Player.InternalData.TryGetValue(TimersVersionKey, out version);
            return CloudContext.Object(
                SlotsKey, Record(c.Player, SlotsKey, PlainJson.Serialize(new ChestSlotsRecord())),
                TimersKey, Record(c.Player, TimersKey, "[]"),
                "timersVersion", version == null ? 0L : long.Parse(version));
        }

        private static UserDataRecord Record(PlayerRecord player, string key, string empty)
        {
            UserDataRecord record;
            return player.ReadOnlyData.TryGetValue(key, out record)
                ? record
                : new UserDataRecord { Value = empty, LastUpdated = player.Created, Permission = UserDataPermission.Private };
        }

        public static ChestSlotsRecord Slots(PlayerRecord player)
        {
            string raw = Accounts.ReadOnlyValue(player, SlotsKey);
            return string.IsNullOrEmpty(raw) ? new ChestSlotsRecord() : PlainJson.Convert<ChestSlotsRecord>(PlainJson.Parse(raw)) ?? new ChestSlotsRecord();
        }

        public static List<ChestTimerRecord> Timers(PlayerRecord player)
        {
            string raw = Accounts.ReadOnlyValue(player, TimersKey);
            return string.IsNullOrEmpty(raw) ? new List<ChestTimerRecord>() : PlainJson.Convert<List<ChestTimerRecord>>(PlainJson.Parse(raw)) ?? new List<ChestTimerRecord>();
        }

        /// <summary>Writes the slots and timers; the timers' version grows.</summary>
        public static void Save(CloudContext c, ChestSlotsRecord slots, List<ChestTimerRecord> timers)
        {
            c.SetReadOnly(new KeyValuePair<string, object>(SlotsKey, slots), new KeyValuePair<string, object>(TimersKey, timers));
            string version;
            long current = c.Player.InternalData.TryGetValue(TimersVersionKey, out version) ? long.Parse(version) : 0;
            c.Player.InternalData[TimersVersionKey] = (current + 1).ToString();
        }
    }
}

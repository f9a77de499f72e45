// Stand-in internals (not a PlayFab API): cloud functions of the chest slots. The slots are kept in
// read-only data: ChestSlotRewards ({SlotRewards:[slot record]}, the JsonUtility form of the
// game's ChestsData) and CHT (the running timers, [{SlotId, StartTime, Duration}]), with the
// timers' version in internal data.
using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// {ChestSlot, ChestType, Shop, Free, Skull, Time}: rolls a chest of the type (title data
        /// ChestDefinition) into the slot; slot -1 takes the first free ordinary slot and a skull
        /// chest goes to the skull slot. Time (when not negative) replaces the unlock time. A
        /// bought, free or skull chest can be opened at once; a bought (Shop) chest costs its shop
        /// price in diamonds (SP in its definition; the client pays it on the device and sends no
        /// price). Answers the slots with ChestSlot.
        /// </summary>
        [CloudFunction("AddChestToPlayer")]
        public static object AddChestToPlayer(CloudContext c)
        {
            string type = c.RequiredString("ChestType");
            JsonObject definition = Definition(c, type);
            bool skull = c.Bool("Skull") || type == "Skull";
            int slot = skull ? SkullSlot : c.Int("ChestSlot", -1);
            ChestSlotsRecord slots = Slots(c.Player);
            List<ChestTimerRecord> timers = Timers(c.Player);
            if (slot < 0)
            {
                slot = Enumerable.Range(0, OrdinarySlots).Where(s => slots.SlotRewards.All(r => r.SlotId != s)).DefaultIfEmpty(-1).First();
                if (slot < 0)
                {
                    throw c.Fail("No free chest slot");
                }
            }
            else if (slot < OrdinarySlots && slots.SlotRewards.Any(r => r.SlotId == slot))
            {
                throw c.Fail("Chest slot " + slot + " is not empty");
            }

            ChestSlotRecord record = Roll(c, definition, slot);
            int time = c.Int("Time", -1);
            if (time >= 0)
            {
                record.UT = time;
            }
            slots.SlotRewards.RemoveAll(r => r.SlotId == slot);
            timers.RemoveAll(t => t.SlotId == slot);
            if (c.Bool("Shop"))
            {
                Accounts.SubtractCurrency(c.Player, "DM", definition.ContainsKey("SP") ? Convert.ToInt32(definition["SP"]) : 0);
            }
            if (c.Bool("Shop") || c.Bool("Free") || skull)
            {
                SetTimer(c, record, timers, 0);
            }
            slots.SlotRewards.Add(record);
            Save(c, slots, timers);
            return Answer(c, "ChestSlot", slot);
        }

        /// <summary>{ChestSlot}: starts the slot's unlock timer for the chest's unlock time.</summary>
        [CloudFunction("AddChestTimestamp")]
        public static object AddChestTimestamp(CloudContext c)
        {
            ChestSlotsRecord slots = Slots(c.Player);
            List<ChestTimerRecord> timers = Timers(c.Player);
            ChestSlotRecord record = SlotRecord(c, slots, c.Int("ChestSlot", -1));
            if (record.StartTime == 0)
            {
                SetTimer(c, record, timers, record.UT);
            }
            Save(c, slots, timers);
            return Answer(c);
        }

        /// <summary>
        /// {ChestSlot}: a watched video takes the seconds the game takes off (title data _appData
        /// VART, else VideoSkipSeconds) off the slot's running timer.
        /// </summary>
        [CloudFunction("UpdateVideoTimestamp")]
        public static object UpdateVideoTimestamp(CloudContext c)
        {
            ChestSlotsRecord slots = Slots(c.Player);
            List<ChestTimerRecord> timers = Timers(c.Player);
            ChestSlotRecord record = SlotRecord(c, slots, c.Int("ChestSlot", -1));
            if (record.StartTime == 0)
            {
                throw c.Fail("The chest in slot " + record.SlotId + " is not being unlocked");
            }
            JsonObject appData = c.TitleObject("_appData");
            int skip = appData != null && appData.ContainsKey("VART") ? Convert.ToInt32(appData["VART"]) : VideoSkipSeconds;
            SetTimer(c, record, timers, (int) Math.Max(0, record.StartTime + (long) record.Duration - c.UnixNow - skip));
            Save(c, slots, timers);
            return Answer(c);
        }

        /// <summary>{ChestSlot, Price}: pays Price diamonds and ends the slot's timer.</summary>
        [CloudFunction("SkipSlotChest")]
        public static object SkipSlotChest(CloudContext c)
        {
            ChestSlotsRecord slots = Slots(c.Player);
            List<ChestTimerRecord> timers = Timers(c.Player);
            ChestSlotRecord record = SlotRecord(c, slots, c.Int("ChestSlot", -1));
            Accounts.SubtractCurrency(c.Player, "DM", Math.Max(0, c.Int("Price")));
            SetTimer(c, record, timers, 0);
            Save(c, slots, timers);
            return Answer(c);
        }

        /// <summary>
        /// {ChestReward (the slot's record as JSON), DoTheTimeCheck}: grants the contents the
        /// server rolled for that slot and empties it; with the time check the timer must have
        /// run out.
        /// </summary>
        [CloudFunction("OpenChest")]
        public static object OpenChest(CloudContext c)
        {
            var sent = PlainJson.Parse(c.RequiredString("ChestReward")) as JsonObject;
            object slotValue;
            if (sent == null || !sent.TryGetValue("SlotId", out slotValue))
            {
                throw c.Fail("ChestReward names no slot");
            }
            ChestSlotsRecord slots = Slots(c.Player);
            List<ChestTimerRecord> timers = Timers(c.Player);
            ChestSlotRecord record = SlotRecord(c, slots, Convert.ToInt32(slotValue));
            if (c.Bool("DoTheTimeCheck") && (record.StartTime == 0 || record.StartTime + (long) record.Duration > c.UnixNow))
            {
                throw c.Fail("The chest in slot " + record.SlotId + " is still locked");
            }
            JsonArray granted = Grant(c, record);
            slots.SlotRewards.Remove(record);
            timers.RemoveAll(t => t.SlotId == record.SlotId);
            Save(c, slots, timers);
            return Answer(c, "Granted", granted);
        }

        /// <summary>{ChestType}: rolls a chest of the type and grants its contents at once.</summary>
        [CloudFunction("GetChest")]
        public static object GetChest(CloudContext c)
        {
            ChestSlotRecord record = Roll(c, Definition(c, c.RequiredString("ChestType")), -1);
            return c.Changed("Granted", Grant(c, record));
        }

        public const int OrdinarySlots = 4;
        public const int SkullSlot = 4;

        /// <summary>Seconds a watched video takes off a chest's unlock timer.</summary>
        public const int VideoSkipSeconds = 3 * 60 * 60;

        private static JsonObject Definition(CloudContext c, string type)
        {
            var definitions = c.TitleObject("ChestDefinition");
            object definition;
            if (definitions == null || !definitions.TryGetValue(type, out definition) || !(definition is JsonObject))
            {
                throw c.Fail("Unknown chest type: " + type);
            }
            return (JsonObject) definition;
        }

        private static ChestSlotRecord SlotRecord(CloudContext c, ChestSlotsRecord slots, int slot)
        {
            ChestSlotRecord record = slots.SlotRewards.FirstOrDefault(r => r.SlotId == slot);
            if (record == null)
            {
                throw c.Fail("No chest in slot " + slot);
            }
            return record;
        }

        private static void SetTimer(CloudContext c, ChestSlotRecord record, List<ChestTimerRecord> timers, int duration)
        {
            record.StartTime = (int) c.UnixNow;
            record.Duration = duration;
            timers.RemoveAll(t => t.SlotId == record.SlotId);
            timers.Add(new ChestTimerRecord { SlotId = record.SlotId, StartTime = record.StartTime, Duration = duration });
        }

        /// <summary>
        /// Rolls a chest's contents: each reward entry (CR) is included with its probability P;
        /// "Curr" gives Min..Max of currency CT, "Card" Min..Max cards of a random card of
        /// rarity RT (a number) or of the card RT names. Half the coins are the video gift.
        /// </summary>
        private static ChestSlotRecord Roll(CloudContext c, JsonObject definition, int slot)
        {
            var record = new ChestSlotRecord
            {
                SlotId = slot,
                ChestId = Convert.ToInt32(definition["ID"]),
                UT = definition.ContainsKey("UT") ? Convert.ToInt32(definition["UT"]) : 0
            };
            object rewards;
            if (!definition.TryGetValue("CR", out rewards) || !(rewards is JsonArray))
            {
                return record;
            }
            Dictionary<string, int> rarities = GameData.CardRarities();
            foreach (JsonObject entry in ((JsonArray) rewards).OfType<JsonObject>())
            {
                // P is a percentage, as the game reads it.
                double probability = entry.ContainsKey("P") ? Convert.ToDouble(entry["P"]) : 100;
                if (Accounts.RandomValue() >= probability / 100)
                {
                    continue;
                }
                int min = entry.ContainsKey("Min") ? Convert.ToInt32(entry["Min"]) : 1;
                int max = entry.ContainsKey("Max") ? Convert.ToInt32(entry["Max"]) : min;
                int amount = Accounts.RandomRange(min, Math.Max(min, max));
                string kind = entry.ContainsKey("T") ? Convert.ToString(entry["T"]) : null;
                if (kind == "Curr" && entry.ContainsKey("CT"))
                {
                    AddContent(record.Currs, Convert.ToString(entry["CT"]), amount);
                }
                else if (kind == "Card" && entry.ContainsKey("RT"))
                {
                    string rt = Convert.ToString(entry["RT"]);
                    int rarity;
                    string card = rt;
                    if (int.TryParse(rt, out rarity))
                    {
                        List<string> cards = rarities.Where(r => r.Value == rarity).Select(r => r.Key).ToList();
                        card = cards.Count > 0 ? cards[Accounts.RandomRange(0, cards.Count - 1)] : null;
                    }
                    if (card != null)
                    {
                        AddContent(record.Cards, card, amount);
                    }
                }
            }
            ChestContent coins = record.Currs.FirstOrDefault(x => x.ID == "CN");
            record.Gift = coins != null ? coins.Amount / 2 : 0;
            return record;
        }

        private static void AddContent(List<ChestContent> contents, string id, int amount)
        {
            ChestContent existing = contents.FirstOrDefault(x => x.ID == id);
            if (existing != null)
            {
                existing.Amount += amount;
            }
            else
            {
                contents.Add(new ChestContent { ID = id, Amount = amount });
            }
        }

        /// <summary>Grants a chest's currencies and items; answers [{ID, Amount}] as rolled.</summary>
        private static JsonArray Grant(CloudContext c, ChestSlotRecord record)
        {
            var granted = new JsonArray();
            foreach (ChestContent content in record.Currs)
            {
                Accounts.AddCurrency(c.Player, content.ID, content.Amount);
                granted.Add(CloudContext.Object("ID", content.ID, "Amount", content.Amount));
            }
            foreach (ChestContent content in record.Cards.Concat(record.Hats).Concat(record.Accessories))
            {
                Accounts.GrantCard(c.Player, content.ID, content.Amount);
                granted.Add(CloudContext.Object("ID", content.ID, "Amount", content.Amount));
            }
            return granted;
        }

        /// <summary>The changed answer with the chest slots in GetChestData's form.</summary>
        private static JsonObject Answer(CloudContext c, params object[] keysAndValues)
        {
            JsonObject answer = c.Changed(keysAndValues);
            foreach (var pair in (JsonObject) GetChestData(c))
            {
                answer[pair.Key] = pair.Value;
            }
            return answer;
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

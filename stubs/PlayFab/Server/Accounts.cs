// Stand-in internals (not a PlayFab API): accounts of the stand-in server - creating them, finding
// the logged-in one, their virtual currencies (with recharge), inventory and read-only data.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.EntityModels;

namespace Stubs.PlayFab
{
    public static class Accounts
    {
        private static readonly Random _random = new Random();

        /// <summary>A 16-digit hex id like the ids PlayFab gives.</summary>
        public static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
        }

        /// <summary>The logged-in player; NotAuthenticated when there is no session.</summary>
        public static PlayerRecord Current()
        {
            string id = PlayFabServer.SessionPlayFabId;
            PlayerRecord player;
            if (id == null || !PlayFabServer.State.Players.TryGetValue(id, out player))
            {
                throw new ServerError(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method", 401);
            }
            return player;
        }

        /// <summary>The player with this PlayFabId, or the logged-in one for null.</summary>
        public static PlayerRecord Find(string playFabId)
        {
            if (string.IsNullOrEmpty(playFabId))
            {
                return Current();
            }
            Current();
            PlayerRecord player;
            if (!PlayFabServer.State.Players.TryGetValue(playFabId, out player))
            {
                throw new ServerError(PlayFabErrorCode.AccountNotFound, "User not found", 404);
            }
            return player;
        }

        public static PlayerRecord FindByEntity(string entityId)
        {
            return PlayFabServer.State.Players.Values.FirstOrDefault(p => p.EntityId == entityId);
        }

        /// <summary>A new account with the title's starting currencies and items.</summary>
        public static PlayerRecord Create(string deviceId)
        {
            ServerState state = PlayFabServer.State;
            var player = new PlayerRecord
            {
                PlayFabId = NewId(),
                EntityId = NewId(),
                DeviceId = deviceId,
                DisplayName = null,
                Country = PlayFabServer.Country,
                Created = PlayFabServer.Now,
                LastLogin = PlayFabServer.Now
            };
            foreach (var currency in PlayFabServer.Title.Settings.VirtualCurrencies)
            {
                player.Currencies[currency.Code] = currency.InitialDeposit;
            }
            foreach (var item in PlayFabServer.Title.Settings.NewPlayerItems)
            {
                GrantItem(player, item.ItemId, item.RemainingUses ?? 1, item.CustomData);
            }
            state.Players[player.PlayFabId] = player;
            state.Entities[EntityRecord.KeyOf(EntityTypes.title_player_account, player.EntityId)] =
                new EntityRecord { Id = player.EntityId, Type = EntityTypes.title_player_account };
            if (deviceId != null)
            {
                state.DeviceLogins[deviceId] = player.PlayFabId;
            }
            return player;
        }

        #region Currencies

        /// <summary>Adds what recharging currencies earned since they were last read.</summary>
        public static void Recharge(PlayerRecord player)
        {
            DateTime now = PlayFabServer.Now;
            foreach (var definition in PlayFabServer.Title.Settings.VirtualCurrencies)
            {
                if (definition.RechargeRate <= 0)
                {
                    continue;
                }
                int balance = Balance(player, definition.Code);
                if (balance >= definition.RechargeMax)
                {
                    player.RechargeStarted.Remove(definition.Code);
                    continue;
                }
                DateTime started;
                if (!player.RechargeStarted.TryGetValue(definition.Code, out started))
                {
                    player.RechargeStarted[definition.Code] = now;
                    continue;
                }
                TimeSpan period = RechargePeriod(definition);
                long units = (now - started).Ticks / period.Ticks;
                if (units > 0)
                {
                    balance = (int) Math.Min(definition.RechargeMax, balance + units);
                    player.Currencies[definition.Code] = balance;
                    if (balance >= definition.RechargeMax)
                    {
                        player.RechargeStarted.Remove(definition.Code);
                    }
                    else
                    {
                        player.RechargeStarted[definition.Code] = started + TimeSpan.FromTicks(period.Ticks * units);
                    }
                }
            }
        }

        public static TimeSpan RechargePeriod(VirtualCurrencyDefinition definition)
        {
            return TimeSpan.FromSeconds(86400.0 / definition.RechargeRate);
        }

        /// <summary>
        /// Recharge state of each recharging currency. A full currency reports a whole period, the
        /// wait for its next unit once some is spent.
        /// </summary>
        public static Dictionary<string, VirtualCurrencyRechargeTime> RechargeTimes(PlayerRecord player)
        {
            Recharge(player);
            DateTime now = PlayFabServer.Now;
            var times = new Dictionary<string, VirtualCurrencyRechargeTime>();
            foreach (var definition in PlayFabServer.Title.Settings.VirtualCurrencies)
            {
                if (definition.RechargeRate <= 0)
                {
                    continue;
                }
                TimeSpan period = RechargePeriod(definition);
                DateTime started;
                TimeSpan left = player.RechargeStarted.TryGetValue(definition.Code, out started)
                    ? period - (now - started)
                    : period;
                int seconds = Math.Max(0, (int) Math.Ceiling(left.TotalSeconds));
                times[definition.Code] = new VirtualCurrencyRechargeTime
                {
                    SecondsToRecharge = seconds,
                    RechargeTime = now.AddSeconds(seconds),
                    RechargeMax = definition.RechargeMax
                };
            }
            return times;
        }

        public static int Balance(PlayerRecord player, string code)
        {
            int balance;
            return player.Currencies.TryGetValue(code, out balance) ? balance : 0;
        }

        public static Dictionary<string, int> Balances(PlayerRecord player)
        {
            Recharge(player);
            var balances = new Dictionary<string, int>();
            foreach (var definition in PlayFabServer.Title.Settings.VirtualCurrencies)
            {
                balances[definition.Code] = Balance(player, definition.Code);
            }
            foreach (var pair in player.Currencies)
            {
                balances[pair.Key] = pair.Value;
            }
            return balances;
        }

        public static int AddCurrency(PlayerRecord player, string code, int amount)
        {
            CheckCurrency(code);
            Recharge(player);
            int balance = Balance(player, code) + amount;
            player.Currencies[code] = balance;
            return balance;
        }

        /// <summary>Takes the amount, or refuses with InsufficientFunds and changes nothing.</summary>
        public static int SubtractCurrency(PlayerRecord player, string code, int amount)
        {
            CheckCurrency(code);
            Recharge(player);
            int balance = Balance(player, code);
            if (balance < amount)
            {
                throw new ServerError(PlayFabErrorCode.InsufficientFunds,
                    string.Format("Insufficient funds: {0} {1} needed, {2} held", amount, code, balance));
            }
            VirtualCurrencyDefinition definition = PlayFabServer.Title.FindCurrency(code);
            if (definition != null && definition.RechargeRate > 0 && balance >= definition.RechargeMax && balance - amount < definition.RechargeMax)
            {
                player.RechargeStarted[code] = PlayFabServer.Now;
            }
            player.Currencies[code] = balance - amount;
            return balance - amount;
        }

        private static void CheckCurrency(string code)
        {
            if (string.IsNullOrEmpty(code) || PlayFabServer.Title.FindCurrency(code) == null)
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "Unknown virtual currency: " + code);
            }
        }

        #endregion

        #region Inventory

        public static ItemInstance FindItem(PlayerRecord player, string itemId)
        {
            return player.Inventory.FirstOrDefault(i => i.ItemId == itemId);
        }

        /// <summary>
        /// Grants copies of a card: a card granted for the first time is one use more, the card itself
        /// besides its duplicates, as the game counts it (InventoryServer takes the owned copy off).
        /// </summary>
        public static ItemInstance GrantCard(PlayerRecord player, string itemId, int copies)
        {
            return GrantItem(player, itemId, copies + (FindItem(player, itemId) == null ? 1 : 0));
        }

        /// <summary>
        /// Grants uses of a catalog item: an owned item gets the uses added, a new one is granted
        /// with them (RemainingUses counts the owned copy).
        /// </summary>
        public static ItemInstance GrantItem(PlayerRecord player, string itemId, int uses, Dictionary<string, string> customData = null)
        {
            CatalogItem catalogItem = PlayFabServer.Title.FindItem(itemId);
            if (catalogItem == null)
            {
                throw new ServerError(PlayFabErrorCode.ItemNotFound, "Item not in the catalog: " + itemId);
            }
            ItemInstance owned = FindItem(player, itemId);
            if (owned != null)
            {
                owned.RemainingUses = (owned.RemainingUses ?? 0) + uses;
                owned.UsesIncrementedBy = uses;
                return owned;
            }
            var item = new ItemInstance
            {
                ItemId = itemId,
                ItemInstanceId = NewId(),
                ItemClass = catalogItem.ItemClass,
                DisplayName = catalogItem.DisplayName,
                CatalogVersion = catalogItem.CatalogVersion,
                PurchaseDate = PlayFabServer.Now,
                RemainingUses = uses,
                UsesIncrementedBy = uses,
                CustomData = customData != null ? new Dictionary<string, string>(customData) : null
            };
            player.Inventory.Add(item);
            return item;
        }

        #endregion

        #region Data

        /// <summary>Writes (or with null removes) read-only data keys; the version grows once per write.</summary>
        public static void SetReadOnlyData(PlayerRecord player, Dictionary<string, string> values)
        {
            foreach (var pair in values)
            {
                if (pair.Value == null)
                {
                    player.ReadOnlyData.Remove(pair.Key);
                }
                else
                {
                    player.ReadOnlyData[pair.Key] = new UserDataRecord { Value = pair.Value, LastUpdated = PlayFabServer.Now, Permission = UserDataPermission.Private };
                }
            }
            player.ReadOnlyDataVersion++;
        }

        public static void SetReadOnlyData(PlayerRecord player, string key, string value)
        {
            SetReadOnlyData(player, new Dictionary<string, string> { { key, value } });
        }

        public static string ReadOnlyValue(PlayerRecord player, string key)
        {
            UserDataRecord record;
            return player.ReadOnlyData.TryGetValue(key, out record) ? record.Value : null;
        }

        public static Dictionary<string, UserDataRecord> Select(Dictionary<string, UserDataRecord> data, List<string> keys)
        {
            var selected = new Dictionary<string, UserDataRecord>();
            foreach (var pair in data)
            {
                if (keys == null || keys.Contains(pair.Key))
                {
                    selected[pair.Key] = pair.Value;
                }
            }
            return selected;
        }

        #endregion

        public static int RandomRange(int min, int maxInclusive)
        {
            lock (_random)
            {
                return _random.Next(min, maxInclusive + 1);
            }
        }

        public static double RandomValue()
        {
            lock (_random)
            {
                return _random.NextDouble();
            }
        }
    }
}

// Stand-in internals (not a PlayFab API): the stand-in server's side of the client API calls.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public static class ClientService
    {
        /// <summary>The last player events written by the client (at most MaxEvents), oldest first; each is also written to the server log.</summary>
        public static readonly List<WriteClientPlayerEventRequest> Events = new List<WriteClientPlayerEventRequest>();

        public const int MaxEvents = 1000;

        #region Login and combined info

        public static LoginResult LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request)
        {
            if (string.IsNullOrEmpty(request.AndroidDeviceId))
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "AndroidDeviceId is required");
            }
            ServerState state = PlayFabServer.State;
            PlayerRecord player = null;
            bool created = false;
            string playFabId;
            if (state.DeviceLogins.TryGetValue(request.AndroidDeviceId, out playFabId))
            {
                state.Players.TryGetValue(playFabId, out player);
            }
            if (player == null)
            {
                if (request.CreateAccount != true)
                {
                    throw new ServerError(PlayFabErrorCode.AccountNotFound, "User not found", 404);
                }
                player = Accounts.Create(request.AndroidDeviceId);
                created = true;
            }

            DateTime lastLogin = player.LastLogin;
            player.LastLogin = PlayFabServer.Now;
            if (string.IsNullOrEmpty(player.Country))
            {
                player.Country = PlayFabServer.Country;
            }
            PlayFabServer.SessionPlayFabId = player.PlayFabId;
            RewardFunctions.KeepTodaysQuestboard(player);
            PlayFabServer.SessionTicket = player.PlayFabId + "-" + Accounts.NewId();

            var result = new LoginResult
            {
                PlayFabId = player.PlayFabId,
                SessionTicket = PlayFabServer.SessionTicket,
                NewlyCreated = created,
                LastLoginTime = created ? (DateTime?) null : lastLogin,
                EntityToken = new EntityTokenResponse
                {
                    Entity = new EntityKey
                    {
                        Id = player.EntityId,
                        Type = EntityTypes.title_player_account,
                        TypeString = EntityTypes.title_player_account.ToString()
                    },
                    EntityToken = Accounts.NewId() + Accounts.NewId(),
                    TokenExpiration = PlayFabServer.Now.AddDays(1)
                },
                InfoResultPayload = request.InfoRequestParameters != null ? Combined(player, request.InfoRequestParameters) : null
            };
            PlayFabServer.Save();
            return result;
        }

        public static GetPlayerCombinedInfoResult GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request)
        {
            PlayerRecord player = Accounts.Find(request.PlayFabId);
            var result = new GetPlayerCombinedInfoResult
            {
                PlayFabId = player.PlayFabId,
                InfoResultPayload = Combined(player, request.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams())
            };
            PlayFabServer.Save();
            return result;
        }

        /// <summary>The parts of the player's account the parameters ask for; an empty or null key list means every key.</summary>
        public static GetPlayerCombinedInfoResultPayload Combined(PlayerRecord player, GetPlayerCombinedInfoRequestParams parameters)
        {
            var payload = new GetPlayerCombinedInfoResultPayload();
            if (parameters.GetUserInventory)
            {
                payload.UserInventory = new List<ItemInstance>(player.Inventory);
            }
            if (parameters.GetUserVirtualCurrency)
            {
                payload.UserVirtualCurrency = Accounts.Balances(player);
                payload.UserVirtualCurrencyRechargeTimes = Accounts.RechargeTimes(player);
            }
            if (parameters.GetUserData)
            {
                payload.UserData = Accounts.Select(player.Data, Keys(parameters.UserDataKeys));
                payload.UserDataVersion = player.DataVersion;
            }
            if (parameters.GetUserReadOnlyData)
            {
                payload.UserReadOnlyData = Accounts.Select(player.ReadOnlyData, Keys(parameters.UserReadOnlyDataKeys));
                payload.UserReadOnlyDataVersion = player.ReadOnlyDataVersion;
            }
            if (parameters.GetTitleData)
            {
                payload.TitleData = SelectTitleData(Keys(parameters.TitleDataKeys));
            }
            if (parameters.GetPlayerStatistics)
            {
                payload.PlayerStatistics = Statistics.Values(player, Keys(parameters.PlayerStatisticNames));
            }
            if (parameters.GetPlayerProfile)
            {
                payload.PlayerProfile = Profiles.Build(player, parameters.ProfileConstraints);
            }
            return payload;
        }

        private static List<string> Keys(List<string> keys)
        {
            return keys == null || keys.Count == 0 ? null : keys;
        }

        private static Dictionary<string, string> SelectTitleData(List<string> keys)
        {
            var data = new Dictionary<string, string>();
            foreach (var pair in PlayFabServer.Title.TitleData)
            {
                if (keys == null || keys.Contains(pair.Key))
                {
                    data[pair.Key] = pair.Value;
                }
            }
            return data;
        }

        #endregion

        #region Inventory, catalog and currencies

        public static GetUserInventoryResult GetUserInventory(GetUserInventoryRequest request)
        {
            PlayerRecord player = Accounts.Current();
            var result = new GetUserInventoryResult
            {
                Inventory = new List<ItemInstance>(player.Inventory),
                VirtualCurrency = Accounts.Balances(player),
                VirtualCurrencyRechargeTimes = Accounts.RechargeTimes(player)
            };
            PlayFabServer.Save();
            return result;
        }

        public static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest request)
        {
            Accounts.Current();
            Title title = PlayFabServer.Title;
            string version = string.IsNullOrEmpty(request.CatalogVersion) ? title.CatalogVersion : request.CatalogVersion;
            return new GetCatalogItemsResult { Catalog = title.Catalog.Where(i => i.CatalogVersion == version).ToList() };
        }

        /// <summary>Buys a catalog item for its virtual currency price; a bundle grants its contents.</summary>
        public static PurchaseItemResult PurchaseItem(PurchaseItemRequest request)
        {
            PlayerRecord player = Accounts.Current();
            CatalogItem item = PlayFabServer.Title.FindItem(request.ItemId);
            if (item == null)
            {
                throw new ServerError(PlayFabErrorCode.ItemNotFound, "Item not in the catalog: " + request.ItemId);
            }
            uint price;
            if (item.VirtualCurrencyPrices == null || request.VirtualCurrency == null || !item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out price))
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "WrongVirtualCurrency: " + request.ItemId + " has no price in " + request.VirtualCurrency);
            }
            if (price != request.Price)
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, string.Format("WrongPrice: {0} costs {1} {2}", request.ItemId, price, request.VirtualCurrency));
            }
            Accounts.SubtractCurrency(player, request.VirtualCurrency, (int) price);
            var granted = GrantCatalogItem(player, item);
            PlayFabServer.Save();
            return new PurchaseItemResult { Items = granted };
        }

        /// <summary>Grants a catalog item, or a bundle's items and currencies.</summary>
        public static List<ItemInstance> GrantCatalogItem(PlayerRecord player, CatalogItem item)
        {
            var granted = new List<ItemInstance>();
            if (item.Bundle != null)
            {
                if (item.Bundle.BundledItems != null)
                {
                    foreach (string itemId in item.Bundle.BundledItems)
                    {
                        granted.Add(Accounts.GrantItem(player, itemId, 1));
                    }
                }
                if (item.Bundle.BundledVirtualCurrencies != null)
                {
                    foreach (var pair in item.Bundle.BundledVirtualCurrencies)
                    {
                        Accounts.AddCurrency(player, pair.Key, (int) pair.Value);
                    }
                }
            }
            else
            {
                int uses = item.Consumable != null && item.Consumable.UsageCount.HasValue ? (int) item.Consumable.UsageCount.Value : 1;
                granted.Add(Accounts.GrantItem(player, item.ItemId, uses));
            }
            return granted;
        }

        /// <summary>
        /// Refuses every receipt unless PlayFabServer.ReceiptValidator accepts it; an accepted one
        /// grants the catalog item named by the receipt's productId and adds its price to the
        /// player's spend.
        /// </summary>
        public static ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request)
        {
            PlayerRecord player = Accounts.Current();
            var validator = PlayFabServer.ReceiptValidator;
            if (validator == null || !validator(request.ReceiptJson, request.Signature))
            {
                throw new ServerError(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid: the purchase was not paid");
            }
            var receipt = PlainJson.Parse(request.ReceiptJson) as JsonObject;
            object productId;
            if (receipt != null && receipt.TryGetValue("productId", out productId) && productId is string)
            {
                CatalogItem item = PlayFabServer.Title.FindItem((string) productId);
                if (item != null)
                {
                    GrantCatalogItem(player, item);
                    uint cents;
                    if (item.RealCurrencyPrices != null && item.RealCurrencyPrices.TryGetValue("RM", out cents))
                    {
                        player.TotalValueToDateInUSD += cents;
                    }
                }
            }
            if (request.PurchasePrice.HasValue)
            {
                player.TotalValueToDateInUSD += request.PurchasePrice.Value;
            }
            PlayFabServer.Save();
            return new ValidateGooglePlayPurchaseResult();
        }

        #endregion

        #region Title data and user data

        public static GetTitleDataResult GetTitleData(GetTitleDataRequest request)
        {
            Accounts.Current();
            return new GetTitleDataResult { Data = SelectTitleData(Keys(request.Keys)) };
        }

        public static GetUserDataResult GetUserData(GetUserDataRequest request)
        {
            PlayerRecord player = Accounts.Find(request.PlayFabId);
            return ReadData(player, player.Data, player.DataVersion, request);
        }

        public static GetUserDataResult GetUserReadOnlyData(GetUserDataRequest request)
        {
            PlayerRecord player = Accounts.Find(request.PlayFabId);
            return ReadData(player, player.ReadOnlyData, player.ReadOnlyDataVersion, request);
        }

        public static GetUserDataResult GetUserPublisherData(GetUserDataRequest request)
        {
            PlayerRecord player = Accounts.Find(request.PlayFabId);
            return ReadData(player, player.PublisherData, player.PublisherDataVersion, request);
        }

        /// <summary>Another player's data shows only its public keys; nothing when the version has not changed since IfChangedFromDataVersion.</summary>
        private static GetUserDataResult ReadData(PlayerRecord player, Dictionary<string, UserDataRecord> data, uint version, GetUserDataRequest request)
        {
            var result = new GetUserDataResult { Data = new Dictionary<string, UserDataRecord>(), DataVersion = version };
            if (request.IfChangedFromDataVersion.HasValue && version <= request.IfChangedFromDataVersion.Value)
            {
                return result;
            }
            bool own = player.PlayFabId == PlayFabServer.SessionPlayFabId;
            foreach (var pair in Accounts.Select(data, Keys(request.Keys)))
            {
                if (own || pair.Value.Permission == UserDataPermission.Public)
                {
                    result.Data[pair.Key] = pair.Value;
                }
            }
            return result;
        }

        public static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request)
        {
            PlayerRecord player = Accounts.Current();
            if (request.Data != null)
            {
                foreach (var pair in request.Data)
                {
                    if (pair.Value == null)
                    {
                        player.Data.Remove(pair.Key);
                    }
                    else
                    {
                        player.Data[pair.Key] = new UserDataRecord { Value = pair.Value, LastUpdated = PlayFabServer.Now, Permission = request.Permission ?? UserDataPermission.Private };
                    }
                }
            }
            if (request.KeysToRemove != null)
            {
                foreach (string key in request.KeysToRemove)
                {
                    player.Data.Remove(key);
                }
            }
            player.DataVersion++;
            PlayFabServer.Save();
            return new UpdateUserDataResult { DataVersion = player.DataVersion };
        }

        #endregion

        #region Profile and segments

        public static GetPlayerProfileResult GetPlayerProfile(GetPlayerProfileRequest request)
        {
            PlayerRecord player = Accounts.Find(request.PlayFabId);
            return new GetPlayerProfileResult { PlayerProfile = Profiles.Build(player, request.ProfileConstraints) };
        }

        /// <summary>Names of 3 to 25 characters, not held by another player.</summary>
        public static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request)
        {
            PlayerRecord player = Accounts.Current();
            string name = request.DisplayName;
            if (string.IsNullOrEmpty(name) || name.Length < 3 || name.Length > 25)
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "DisplayName must be 3 to 25 characters long");
            }
            if (PlayFabServer.State.Players.Values.Any(p => p != player && string.Equals(p.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ServerError(PlayFabErrorCode.NameNotAvailable, "Name not available");
            }
            player.DisplayName = name;
            PlayFabServer.Save();
            return new UpdateUserTitleDisplayNameResult { DisplayName = name };
        }

        /// <summary>"All Players", and each payer segment whose spend the player has reached.</summary>
        public static GetPlayerSegmentsResult GetPlayerSegments(GetPlayerSegmentsRequest request)
        {
            PlayerRecord player = Accounts.Current();
            var segments = new List<GetSegmentResult> { new GetSegmentResult { Id = "AllPlayers", Name = "All Players" } };
            foreach (var pair in PlayFabServer.Title.Settings.PayerSegments)
            {
                if (player.TotalValueToDateInUSD > 0 && player.TotalValueToDateInUSD >= pair.Value)
                {
                    segments.Add(new GetSegmentResult { Id = pair.Key, Name = pair.Key });
                }
            }
            return new GetPlayerSegmentsResult { Segments = segments };
        }

        #endregion

        #region Statistics and leaderboards

        public static GetPlayerStatisticsResult GetPlayerStatistics(GetPlayerStatisticsRequest request)
        {
            PlayerRecord player = Accounts.Current();
            var result = new GetPlayerStatisticsResult { Statistics = Statistics.Values(player, Keys(request.StatisticNames)) };
            PlayFabServer.Save();
            return result;
        }

        public static UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request)
        {
            PlayerRecord player = Accounts.Current();
            if (request.Statistics != null)
            {
                foreach (var update in request.Statistics)
                {
                    if (update.Version.HasValue && update.Version.Value != Statistics.Version(update.StatisticName).Version)
                    {
                        throw new ServerError(PlayFabErrorCode.InvalidParams, "StatisticVersionClosedForWrites: " + update.StatisticName);
                    }
                    Statistics.Set(player, update.StatisticName, update.Value);
                }
            }
            PlayFabServer.Save();
            return new UpdatePlayerStatisticsResult();
        }

        public static GetLeaderboardResult GetLeaderboard(GetLeaderboardRequest request)
        {
            Accounts.Current();
            StatisticVersionRecord version = Statistics.Version(request.StatisticName);
            int count = Math.Min(Math.Max(request.MaxResultsCount ?? 10, 1), 100);
            List<PlayerLeaderboardEntry> entries = request.Version.HasValue && request.Version.Value != version.Version
                ? new List<PlayerLeaderboardEntry>()
                : Statistics.Ranking(request.StatisticName, request.ProfileConstraints).Skip(Math.Max(0, request.StartPosition)).Take(count).ToList();
            return new GetLeaderboardResult { Leaderboard = entries, Version = (int) version.Version, NextReset = version.NextReset };
        }

        /// <summary>The entries around the player (with 0 at the end when the player has no value), the player in the middle.</summary>
        public static GetLeaderboardAroundPlayerResult GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request)
        {
            PlayerRecord player = Accounts.Find(request.PlayFabId);
            StatisticVersionRecord version = Statistics.Version(request.StatisticName);
            int count = Math.Min(Math.Max(request.MaxResultsCount ?? 10, 1), 100);
            var entries = new List<PlayerLeaderboardEntry>();
            if (!request.Version.HasValue || request.Version.Value == version.Version)
            {
                List<PlayerLeaderboardEntry> ranking = Statistics.Ranking(request.StatisticName, request.ProfileConstraints, player);
                int position = ranking.FindIndex(e => e.PlayFabId == player.PlayFabId);
                int start = Math.Max(0, Math.Min(position - count / 2, ranking.Count - count));
                entries = ranking.Skip(start).Take(count).ToList();
            }
            return new GetLeaderboardAroundPlayerResult { Leaderboard = entries, Version = (int) version.Version, NextReset = version.NextReset };
        }

        #endregion

        #region Events, links and notifications

        public static WriteEventResponse WritePlayerEvent(WriteClientPlayerEventRequest request)
        {
            PlayerRecord player = Accounts.Current();
            Events.Add(request);
            if (Events.Count > MaxEvents)
            {
                Events.RemoveAt(0);
            }
            PlayFabServer.WriteLog("event " + request.EventName + " from " + player.PlayFabId + ": " + PlainJson.Serialize(request.Body));
            return new WriteEventResponse { EventId = Accounts.NewId() };
        }

        public static LinkCustomIDResult LinkCustomID(LinkCustomIDRequest request)
        {
            PlayerRecord player = Accounts.Current();
            if (string.IsNullOrEmpty(request.CustomId))
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "CustomId is required");
            }
            PlayerRecord holder = PlayFabServer.State.Players.Values.FirstOrDefault(p => p != player && p.CustomId == request.CustomId);
            if (holder != null)
            {
                if (request.ForceLink != true)
                {
                    throw new ServerError(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "The custom id is linked to another account");
                }
                holder.CustomId = null;
            }
            player.CustomId = request.CustomId;
            PlayFabServer.Save();
            return new LinkCustomIDResult();
        }

        /// <summary>
        /// Links the Facebook login (its access token stands for the Facebook user here) to the
        /// account. A login linked to another account moves over only with ForceLink.
        /// </summary>
        public static LinkFacebookAccountResult LinkFacebookAccount(LinkFacebookAccountRequest request)
        {
            PlayerRecord player = Accounts.Current();
            if (string.IsNullOrEmpty(request.AccessToken))
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "AccessToken is required");
            }
            if (player.FacebookId == request.AccessToken)
            {
                return new LinkFacebookAccountResult();
            }
            if (player.FacebookId != null)
            {
                throw new ServerError(PlayFabErrorCode.AccountAlreadyLinked, "The account is already linked to another Facebook login");
            }
            PlayerRecord holder = PlayFabServer.State.Players.Values.FirstOrDefault(p => p != player && p.FacebookId == request.AccessToken);
            if (holder != null)
            {
                if (request.ForceLink != true)
                {
                    throw new ServerError(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "The Facebook login is linked to another account");
                }
                holder.FacebookId = null;
            }
            player.FacebookId = request.AccessToken;
            PlayFabServer.Save();
            return new LinkFacebookAccountResult();
        }

        public static AndroidDevicePushNotificationRegistrationResult AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request)
        {
            PlayerRecord player = Accounts.Current();
            if (string.IsNullOrEmpty(request.DeviceToken))
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "DeviceToken is required");
            }
            player.PushToken = request.DeviceToken;
            PlayFabServer.Save();
            return new AndroidDevicePushNotificationRegistrationResult();
        }

        #endregion
    }
}

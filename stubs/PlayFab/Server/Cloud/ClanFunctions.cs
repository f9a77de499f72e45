// Stand-in internals (not a PlayFab API): cloud functions of clans. A clan is an entity group named
// "Clan_<name>" whose Settings object holds {ClanID, ClanName, ClanMaxMembers, Owner (PlayFab id),
// ClanFlag, Private, CrownLimit}; its crowns are the ClanPoints statistic of its owner. A member's
// card request is the CardsDonation object on the member's title player entity, keyed by clan id.
// Refusals answer {FailID, Fail} with the codes the game's clan windows read.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public static class ClanFunctions
    {
        public const string PointsStatistic = "ClanPoints";
        public const int MaxMembers = 30;
        public const int PageSize = 20;

        /// <summary>How long a card request stays open, in seconds.</summary>
        public const int DonationSeconds = 8 * 3600;

        /// <summary>Coins a member gets for each card given.</summary>
        public const int CoinsPerDonatedCard = 5;

        public const int EmptyName = 101;
        public const int AlreadyInClan = 102;
        public const int NameTaken = 103;
        public const int NoClan = 104;
        public const int NotAllowed = 105;
        public const int InsufficientFunds = 107;
        public const int ClanFull = 107;
        public const int CrownsTooFew = 113;
        public const int DonationsLimitReached = 120;
        public const int PlayerDonationLimitReached = 121;
        public const int CardNotInCollection = 122;
        public const int PlayerAlreadyDonated = 123;

        #region Clan

        /// <summary>{ClanName, Flag, Private, CrownLimit, EntityKey}: a new clan led by the player, for the price table's CCF.</summary>
        [CloudFunction("CreateClan")]
        public static object CreateClan(CloudContext c)
        {
            string name = c.String("ClanName", string.Empty).Trim();
            if (name.Length == 0)
            {
                return Failure(EmptyName, "The clan needs a name");
            }
            if (GameData.Clan(c.Player) != null)
            {
                return Failure(AlreadyInClan, "The player is already in a clan");
            }
            if (PlayFabServer.State.Groups.Values.Any(g => string.Equals(g.Name, "Clan_" + name, StringComparison.OrdinalIgnoreCase)))
            {
                return Failure(NameTaken, "The name is taken");
            }
            JsonObject fee = Price(c, "CCF");
            if (fee != null)
            {
                string code = Convert.ToString(fee["ID"]);
                int amount = PeriodFunctions.Number(fee, "Amount");
                if (Accounts.Balance(c.Player, code) < amount)
                {
                    return Failure(InsufficientFunds, "Not enough to found a clan");
                }
                Accounts.SubtractCurrency(c.Player, code, amount);
            }

            GroupRecord group = EntityService.CreateGroup("Clan_" + name, c.Player);
            JsonObject settings = CloudContext.Object(
                "ClanID", group.Id, "ClanName", name, "ClanMaxMembers", MaxMembers, "Owner", c.Player.PlayFabId,
                "ClanFlag", c.Int("Flag"), "Private", c.Bool("Private"), "CrownLimit", c.Int("CrownLimit"));
            EntityService.SetObject(GroupEntity(group), "Settings", settings);
            return c.Changed("ClanSettings", PlainJson.Serialize(WithCrowns(group)));
        }

        /// <summary>{ClanID}: the clan's objects, its chat file's metadata and its policy; FailID 104 for an unknown clan.</summary>
        [CloudFunction("GetClansData")]
        public static object GetClansData(CloudContext c)
        {
            GroupRecord group = FindGroup(c.String("ClanID"));
            return group == null ? Failure(NoClan, "No such clan") : ClanObjects(group);
        }

        /// <summary>{ClanID, Flag, Private, CrownLimit}: the leader changes the clan's settings; answers the settings.</summary>
        [CloudFunction("UpdateClanSettings")]
        public static object UpdateClanSettings(CloudContext c)
        {
            GroupRecord group = FindGroup(c.String("ClanID"));
            if (group == null)
            {
                return Failure(NoClan, "No such clan");
            }
            JsonObject settings = Settings(group);
            if (Convert.ToString(settings["Owner"]) != c.Player.PlayFabId)
            {
                return Failure(NotAllowed, "Only the leader changes the settings");
            }
            settings["ClanFlag"] = c.Int("Flag");
            settings["Private"] = c.Bool("Private");
            settings["CrownLimit"] = c.Int("CrownLimit");
            EntityService.SetObject(GroupEntity(group), "Settings", settings);
            return WithCrowns(group);
        }

        /// <summary>{ClanID}: the leader disbands the clan.</summary>
        [CloudFunction("DeleteClan")]
        public static object DeleteClan(CloudContext c)
        {
            GroupRecord group = FindGroup(c.String("ClanID"));
            if (group == null)
            {
                return Failure(NoClan, "No such clan");
            }
            if (Convert.ToString(Settings(group)["Owner"]) != c.Player.PlayFabId)
            {
                return Failure(NotAllowed, "Only the leader disbands the clan");
            }
            EntityService.DeleteGroup(group);
            return new JsonObject();
        }

        /// <summary>
        /// {ClanID, Entity}: joins a public clan at once (answers the clan's objects) or applies to
        /// a private one (answers the application: {Entity, Expires, Group}).
        /// </summary>
        [CloudFunction("ApplyToClan")]
        public static object ApplyToClan(CloudContext c)
        {
            GroupRecord group = FindGroup(c.String("ClanID"));
            if (group == null)
            {
                return Failure(NoClan, "No such clan");
            }
            if (GameData.Clan(c.Player) != null)
            {
                return Failure(AlreadyInClan, "The player is already in a clan");
            }
            JsonObject settings = Settings(group);
            if (MemberIds(group).Count >= PeriodFunctions.Number(settings, "ClanMaxMembers"))
            {
                return Failure(ClanFull, "The clan is full");
            }
            if ((Statistics.Value(c.Player, "MPPoints") ?? 0) < PeriodFunctions.Number(settings, "CrownLimit"))
            {
                return Failure(CrownsTooFew, "Too few crowns for this clan");
            }
            if (Convert.ToBoolean(settings["Private"]))
            {
                DateTime expires = c.Now.AddDays(7);
                group.Applications[c.Player.EntityId] = expires;
                return PlainJson.Parse(PlainJson.Serialize(new ApplyToGroupResponse
                {
                    Entity = EntityService.WithLineage(c.Player.EntityId),
                    Expires = expires,
                    Group = EntityService.Key(EntityTypes.group, group.Id)
                }));
            }
            EntityService.AddMember(group, c.Player.EntityId);
            return ClanObjects(group);
        }

        /// <summary>{Group, Member, MemberPlayfabID}: the leader takes an applicant into the clan.</summary>
        [CloudFunction("AcceptMemberRequest")]
        public static object AcceptMemberRequest(CloudContext c)
        {
            var key = PlainJson.Convert<EntityKey>(c.Arg("Group"));
            GroupRecord group = key != null ? FindGroup(key.Id) : null;
            if (group == null)
            {
                return Failure(NoClan, "No such clan");
            }
            if (Convert.ToString(Settings(group)["Owner"]) != c.Player.PlayFabId)
            {
                return Failure(NotAllowed, "Only the leader accepts members");
            }
            PlayerRecord member = Accounts.Find(c.String("MemberPlayfabID"));
            if (GameData.Clan(member) != null)
            {
                group.Applications.Remove(member.EntityId);
                return Failure(AlreadyInClan, "The player is already in a clan");
            }
            if (MemberIds(group).Count >= PeriodFunctions.Number(Settings(group), "ClanMaxMembers"))
            {
                return Failure(ClanFull, "The clan is full");
            }
            EntityService.AddMember(group, member.EntityId);
            return new JsonObject();
        }

        /// <summary>
        /// {UserIDToRemove, TitleEntityKey, ClanID}: the leader removes a member, or a member
        /// leaves; a leaving leader hands the clan to another member, or it ends when none is
        /// left. Answers the member list.
        /// </summary>
        [CloudFunction("RemoveMemberFromOwnClan")]
        public static object RemoveMemberFromOwnClan(CloudContext c)
        {
            GroupRecord group = FindGroup(c.String("ClanID"));
            if (group == null)
            {
                return Failure(NoClan, "No such clan");
            }
            JsonObject settings = Settings(group);
            string owner = Convert.ToString(settings["Owner"]);
            PlayerRecord removed = Accounts.Find(c.String("UserIDToRemove"));
            if (removed != c.Player && owner != c.Player.PlayFabId)
            {
                return Failure(NotAllowed, "Only the leader removes members");
            }
            EntityService.RemoveMember(group, removed.EntityId);
            List<string> left = MemberIds(group);
            if (left.Count == 0)
            {
                EntityService.DeleteGroup(group);
                return new JsonObject();
            }
            if (removed.PlayFabId == owner)
            {
                PlayerRecord heir = Accounts.FindByEntity(left[0]);
                settings["Owner"] = heir.PlayFabId;
                EntityService.AddMember(group, heir.EntityId, EntityService.AdminRole);
                Statistics.Set(heir, PointsStatistic, Statistics.Value(removed, PointsStatistic) ?? 0);
                EntityService.SetObject(GroupEntity(group), "Settings", settings);
            }
            return PlainJson.Parse(PlainJson.Serialize(EntityService.ListGroupMembers(new ListGroupMembersRequest { Group = EntityService.Key(EntityTypes.group, group.Id) })));
        }

        #endregion

        #region Lists

        /// <summary>{sendOnlyUserID}: public clans with room the player may join, as {ownerId: {Stats, Crowns}}.</summary>
        [CloudFunction("GetClansToJoin")]
        public static object GetClansToJoin(CloudContext c)
        {
            int crowns = Statistics.Value(c.Player, "MPPoints") ?? 0;
            IEnumerable<GroupRecord> open = Clans().Where(g =>
            {
                JsonObject settings = Settings(g);
                return !Convert.ToBoolean(settings["Private"]) && MemberIds(g).Count < PeriodFunctions.Number(settings, "ClanMaxMembers") &&
                       PeriodFunctions.Number(settings, "CrownLimit") <= crowns && !EntityService.IsMember(g, c.Player.EntityId);
            });
            return Table(open.Take(PageSize));
        }

        /// <summary>{page}: the clans by crowns, PageSize a page, as {ownerId: {Stats, Crowns}}.</summary>
        [CloudFunction("GetClansLeaderboard")]
        public static object GetClansLeaderboard(CloudContext c)
        {
            return Table(Clans().OrderByDescending(ClanCrowns).Skip(Math.Max(0, c.Int("page")) * PageSize).Take(PageSize));
        }

        /// <summary>{Name}: the clans whose name holds the text, as {clanId: clan}.</summary>
        [CloudFunction("GetClanByName")]
        public static object GetClanByName(CloudContext c)
        {
            string text = c.String("Name", string.Empty).Trim();
            var table = new JsonObject();
            foreach (GroupRecord group in Clans().Where(g => g.Name.Substring("Clan_".Length).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).Take(PageSize))
            {
                table[group.Id] = WithCrowns(group);
            }
            return table;
        }

        /// <summary>{Owner}: the clan the player leads, with its crowns and members; null when none.</summary>
        [CloudFunction("GetClanSettingsByOwner")]
        public static object GetClanSettingsByOwner(CloudContext c)
        {
            string owner = c.String("Owner");
            GroupRecord group = Clans().FirstOrDefault(g => Convert.ToString(Settings(g)["Owner"]) == owner);
            return group != null ? WithCrowns(group) : null;
        }

        private static JsonObject Table(IEnumerable<GroupRecord> groups)
        {
            var table = new JsonObject();
            foreach (GroupRecord group in groups)
            {
                JsonObject settings = Settings(group);
                var stats = CloudContext.Object(
                    "crownsLimit", settings["CrownLimit"], "numMembers", MemberIds(group).Count, "maxMembers", settings["ClanMaxMembers"],
                    "clanType", Convert.ToBoolean(settings["Private"]) ? 1 : 0, "crowns", ClanCrowns(group));
                table[Convert.ToString(settings["Owner"])] = CloudContext.Object("Stats", PlainJson.Serialize(stats), "Crowns", ClanCrowns(group));
            }
            return table;
        }

        #endregion

        #region Points

        /// <summary>{OwnerID}: the clan points, as GetPlayerStatistics answers them.</summary>
        [CloudFunction("GetClanPoints")]
        public static object GetClanPoints(CloudContext c)
        {
            PlayerRecord owner = Accounts.Find(c.String("OwnerID"));
            return new GetPlayerStatisticsResult
            {
                Statistics = new List<StatisticValue> { new StatisticValue { StatisticName = PointsStatistic, Value = Statistics.Value(owner, PointsStatistic) ?? 0 } }
            };
        }

        /// <summary>{OwnerID, Points}: the clan of that leader gains (or loses) the points, never below zero.</summary>
        [CloudFunction("UpdateClanPoints")]
        public static object UpdateClanPoints(CloudContext c)
        {
            PlayerRecord owner = Accounts.Find(c.String("OwnerID"));
            int points = Math.Max(0, (Statistics.Value(owner, PointsStatistic) ?? 0) + c.Int("Points"));
            Statistics.Set(owner, PointsStatistic, points);
            return CloudContext.Object("Points", points);
        }

        /// <summary>{OwnerID, Points}: sets the clan points of that leader's clan.</summary>
        [CloudFunction("FixClanStatistics")]
        public static object FixClanStatistics(CloudContext c)
        {
            PlayerRecord owner = Accounts.Find(c.String("OwnerID"));
            Statistics.Set(owner, PointsStatistic, Math.Max(0, c.Int("Points")));
            return CloudContext.Object("Points", Statistics.Value(owner, PointsStatistic));
        }

        #endregion

        #region Donations

        /// <summary>
        /// {TittleID, CardToDonate, ClanID}: opens the player's request for cards of one kind in
        /// the clan (the clan level's limit for the card's rarity, ClanDefinition Request),
        /// replacing a request that is done or expired. Answers {clanId: request}.
        /// </summary>
        [CloudFunction("DonationRequest")]
        public static object DonationRequest(CloudContext c)
        {
            string clanID = c.RequiredString("ClanID");
            GroupRecord group = FindGroup(clanID);
            if (group == null || !EntityService.IsMember(group, c.Player.EntityId))
            {
                return Failure(NoClan, "Not in this clan");
            }
            string card = c.RequiredString("CardToDonate");
            int rarity;
            GameData.CardRarities().TryGetValue(card, out rarity);
            int limit = RequestLimit(group, rarity);
            if (limit <= 0)
            {
                return Failure(NotAllowed, "Cards of this rarity cannot be requested");
            }
            EntityRecord entity = PlayerEntity(c.Player);
            JsonObject requests = Requests(entity);
            requests[clanID] = CloudContext.Object(
                "UserID", c.Player.PlayFabId, "CardID", card, "Requested", limit, "Donated", 0, "Claimed", 0, "Expire", c.UnixNow + DonationSeconds);
            EntityService.SetObject(entity, "CardsDonation", requests);
            return CloudContext.Object(clanID, requests[clanID]);
        }

        /// <summary>
        /// {Target (the member's entity), ClanID, Count}: gives Count cards of the member's
        /// requested card; the giver gets CoinsPerDonatedCard coins a card. Limited by the
        /// request, the giver's cards and the giver's period allowance (ClanDefinition Donation
        /// in ConvertUnit units).
        /// </summary>
        [CloudFunction("Donate")]
        public static object Donate(CloudContext c)
        {
            string clanID = c.RequiredString("ClanID");
            var target = PlainJson.Convert<EntityKey>(c.Arg("Target"));
            PlayerRecord member = target != null ? Accounts.FindByEntity(target.Id) : null;
            GroupRecord group = FindGroup(clanID);
            if (member == null || group == null || !EntityService.IsMember(group, member.EntityId))
            {
                return DonateAnswer(c, NoClan, null, 0, 0);
            }
            EntityRecord memberEntity = PlayerEntity(member);
            JsonObject requests = Requests(memberEntity);
            var request = requests.ContainsKey(clanID) ? requests[clanID] as JsonObject : null;
            if (request == null || PeriodFunctions.Number(request, "Expire") <= c.UnixNow ||
                PeriodFunctions.Number(request, "Donated") >= PeriodFunctions.Number(request, "Requested"))
            {
                return DonateAnswer(c, DonationsLimitReached, request, 0, 0);
            }
            string card = Convert.ToString(request["CardID"]);
            ItemInstance owned = Accounts.FindItem(c.Player, card);
            int count = Math.Min(Math.Max(1, c.Int("Count")), PeriodFunctions.Number(request, "Requested") - PeriodFunctions.Number(request, "Donated"));
            // RemainingUses counts the giver's own copy too, which is never given away.
            if (owned == null || (owned.RemainingUses ?? 0) - 1 < count)
            {
                return DonateAnswer(c, CardNotInCollection, request, 0, 0);
            }

            int rarity;
            GameData.CardRarities().TryGetValue(card, out rarity);
            JsonObject definition = c.TitleObject("ClanDefinition");
            int unit = Table(definition, "ConvertUnit", rarity, 1);
            int allowance = Table(definition, "Donation", ClanLevel(group), 0);
            JsonObject period = PeriodFunctions.Period(c);
            JsonObject clan = period.ContainsKey("Clan") ? period["Clan"] as JsonObject ?? new JsonObject() : new JsonObject();
            int donated = PeriodFunctions.Number(clan, "Donated");
            if (allowance > 0 && donated + count * unit > allowance)
            {
                return DonateAnswer(c, PlayerDonationLimitReached, request, 0, donated);
            }

            owned.RemainingUses = (owned.RemainingUses ?? 0) - count;
            request["Donated"] = PeriodFunctions.Number(request, "Donated") + count;
            EntityService.SetObject(memberEntity, "CardsDonation", requests);
            clan["Donated"] = donated + count * unit;
            period["Clan"] = clan;
            c.SetReadOnly(PeriodFunctions.PeriodKey, period);
            Accounts.AddCurrency(c.Player, "CN", count * CoinsPerDonatedCard);
            return DonateAnswer(c, 0, request, count, donated + count * unit);
        }

        private static JsonObject DonateAnswer(CloudContext c, int code, JsonObject request, int numDonated, int periodDonated)
        {
            return CloudContext.Object(
                "errorcode", CloudContext.Object("FailID", code, "Fail", code == 0 ? null : "Donation refused"),
                "donate", request,
                "reward", CloudContext.Object("ID", "CN", "Amount", numDonated * CoinsPerDonatedCard),
                "data", CloudContext.Object("NumDonated", numDonated, "NewPeriodDonated", periodDonated));
        }

        /// <summary>
        /// {TittleID, ClanID}: the cards given to the player's request and not yet taken are
        /// granted; an expired or fulfilled request is closed. Answers {ClaimedCard:{ID, Num}, Expired}.
        /// </summary>
        [CloudFunction("ClaimDonate")]
        public static object ClaimDonate(CloudContext c)
        {
            string clanID = c.RequiredString("ClanID");
            EntityRecord entity = PlayerEntity(c.Player);
            JsonObject requests = Requests(entity);
            var request = requests.ContainsKey(clanID) ? requests[clanID] as JsonObject : null;
            if (request == null)
            {
                return CloudContext.Object("Expired", true);
            }
            int unclaimed = PeriodFunctions.Number(request, "Donated") - PeriodFunctions.Number(request, "Claimed");
            string card = Convert.ToString(request["CardID"]);
            if (unclaimed > 0)
            {
                Accounts.GrantItem(c.Player, card, unclaimed);
                request["Claimed"] = request["Donated"];
            }
            bool closed = PeriodFunctions.Number(request, "Expire") <= c.UnixNow ||
                          PeriodFunctions.Number(request, "Donated") >= PeriodFunctions.Number(request, "Requested");
            if (closed)
            {
                requests.Remove(clanID);
            }
            EntityService.SetObject(entity, "CardsDonation", requests);
            return CloudContext.Object("ClaimedCard", CloudContext.Object("ID", card, "Num", Math.Max(0, unclaimed)), "Expired", closed);
        }

        /// <summary>{PlayfabID, TittleID, LoadInfo}: a member's card requests and, when asked, profile.</summary>
        [CloudFunction("GetDonationAndInfo")]
        public static object GetDonationAndInfo(CloudContext c)
        {
            PlayerRecord member = Accounts.Find(c.String("PlayfabID"));
            var answer = CloudContext.Object("Donation", Requests(PlayerEntity(member)));
            if (c.Bool("LoadInfo"))
            {
                answer["PlayerProfile"] = Profiles.Build(member, new PlayerProfileViewConstraints { ShowDisplayName = true, ShowLocations = true, ShowStatistics = true });
            }
            return answer;
        }

        private static int RequestLimit(GroupRecord group, int rarity)
        {
            JsonObject definition = PlayFabServer.Title.ReadTitleJson("ClanDefinition") as JsonObject;
            var rows = definition != null && definition.ContainsKey("Request") ? definition["Request"] as JsonArray : null;
            if (rows == null || rows.Count == 0)
            {
                return 0;
            }
            var row = rows[Math.Max(0, Math.Min(rows.Count - 1, ClanLevel(group)))] as JsonArray;
            return row != null && row.Count > 0 ? Convert.ToInt32(row[Math.Max(0, Math.Min(row.Count - 1, rarity))]) : 0;
        }

        private static int Table(JsonObject definition, string key, int index, int fallback)
        {
            var values = definition != null && definition.ContainsKey(key) ? definition[key] as JsonArray : null;
            return values != null && values.Count > 0 ? Convert.ToInt32(values[Math.Max(0, Math.Min(values.Count - 1, index))]) : fallback;
        }

        /// <summary>The clan's level as the game reckons it: one level for each ten members after the first ten.</summary>
        private static int ClanLevel(GroupRecord group)
        {
            int members = MemberIds(group).Count;
            return members < 1 ? 0 : (members - 1) / 10;
        }

        private static JsonObject Requests(EntityRecord entity)
        {
            object value;
            return entity.Objects.TryGetValue("CardsDonation", out value) && value is JsonObject ? (JsonObject) PlainJson.Parse(PlainJson.Serialize(value)) : new JsonObject();
        }

        #endregion

        #region Helpers

        private static JsonObject Failure(int code, string message)
        {
            return CloudContext.Object("FailID", code, "Fail", message);
        }

        private static JsonObject Price(CloudContext c, string key)
        {
            JsonObject prices = c.TitleObject("PriceDefinition");
            object value;
            return prices != null && prices.TryGetValue(key, out value) ? value as JsonObject : null;
        }

        private static IEnumerable<GroupRecord> Clans()
        {
            return PlayFabServer.State.Groups.Values.Where(g => g.Name.StartsWith("Clan_", StringComparison.Ordinal)).ToList();
        }

        private static GroupRecord FindGroup(string id)
        {
            GroupRecord group;
            return id != null && PlayFabServer.State.Groups.TryGetValue(id, out group) ? group : null;
        }

        private static EntityRecord GroupEntity(GroupRecord group)
        {
            return EntityService.Entity(EntityService.Key(EntityTypes.group, group.Id));
        }

        private static EntityRecord PlayerEntity(PlayerRecord player)
        {
            return EntityService.Entity(EntityService.Key(EntityTypes.title_player_account, player.EntityId));
        }

        private static JsonObject Settings(GroupRecord group)
        {
            object value;
            var settings = GroupEntity(group).Objects.TryGetValue("Settings", out value) ? value as JsonObject : null;
            return settings != null ? (JsonObject) PlainJson.Parse(PlainJson.Serialize(settings)) : CloudContext.Object("ClanID", group.Id, "ClanName", group.Name.Substring("Clan_".Length));
        }

        /// <summary>The settings with the clan's crowns and number of members.</summary>
        private static JsonObject WithCrowns(GroupRecord group)
        {
            JsonObject settings = Settings(group);
            settings["Crowns"] = ClanCrowns(group);
            settings["Members"] = MemberIds(group).Count;
            return settings;
        }

        private static int ClanCrowns(GroupRecord group)
        {
            PlayerRecord owner;
            PlayFabServer.State.Players.TryGetValue(Convert.ToString(Settings(group)["Owner"]) ?? string.Empty, out owner);
            return owner != null ? Statistics.Value(owner, PointsStatistic) ?? 0 : 0;
        }

        private static List<string> MemberIds(GroupRecord group)
        {
            return group.Roles.Values.SelectMany(m => m).Distinct().ToList();
        }

        /// <summary>The clan's objects (Settings with crowns), the chat file's metadata and the clan's policy, as the clan windows read them.</summary>
        private static JsonObject ClanObjects(GroupRecord group)
        {
            EntityRecord entity = GroupEntity(group);
            var objects = new JsonObject();
            objects["Settings"] = CloudContext.Object("ObjectName", "Settings", "DataObject", WithCrowns(group));
            var files = new JsonObject();
            foreach (var file in EntityService.Metadata(entity))
            {
                files[file.Key] = CloudContext.Object("Checksum", file.Value.Checksum, "Size", file.Value.Size);
            }
            return CloudContext.Object(
                "Entity", PlainJson.Parse(PlainJson.Serialize(EntityService.Key(EntityTypes.group, group.Id))),
                "Objects", objects,
                "ProfileVersion", entity.ProfileVersion,
                "Files", files,
                "Policy", PlainJson.Parse(PlainJson.Serialize(entity.Permissions)));
        }

        #endregion
    }
}

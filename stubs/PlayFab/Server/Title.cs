// Stand-in internals (not a PlayFab API): the title's configuration as the stand-in server reads it
// from the JSON files beside it - title data (TitleData.json), the catalog (Catalog.json) and the
// title settings (TitleSettings.json: virtual currencies, statistics that reset, the new player's
// items, payer segments and the bot opponents).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public class TitleSettings
    {
        public List<VirtualCurrencyDefinition> VirtualCurrencies = new List<VirtualCurrencyDefinition>();
        public List<StatisticDefinition> Statistics = new List<StatisticDefinition>();
        public List<ItemInstance> NewPlayerItems = new List<ItemInstance>();
        /// <summary>Segment name to the least real-money spend (US cents, above zero) that puts a player in it.</summary>
        public Dictionary<string, uint> PayerSegments = new Dictionary<string, uint>();
        public List<BotDefinition> Bots = new List<BotDefinition>();
    }

    public class VirtualCurrencyDefinition
    {
        public string Code;
        public string Name;
        public int InitialDeposit;
        /// <summary>Units added per day while below RechargeMax; 0 for a currency that does not recharge.</summary>
        public int RechargeRate;
        public int RechargeMax;
    }

    public class StatisticDefinition
    {
        public string Name;
        /// <summary>"Hour", "Day", "Week" (from Monday) or "Month"; null for a statistic that never resets.</summary>
        public string ResetInterval;
    }

    /// <summary>A made-up opponent the server offers when no real player fits.</summary>
    public class BotDefinition
    {
        public string Name;
        public string Country;
        /// <summary>Crowns relative to the asking player (the bot's MPPoints is theirs plus this, at least 0).</summary>
        public int MPPointsOffset;
        public int XP;
        public string CardID;
        public int CardLvl;
        public string HatID;
        public int HatLvl;
        public string ShirtID;
        public int ShirtLvl;
        public string AccessoryID;
        public int AccessoryLvl;
    }

    public class Title
    {
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public List<CatalogItem> Catalog = new List<CatalogItem>();
        public string CatalogVersion = "Main";
        public TitleSettings Settings = new TitleSettings();

        /// <summary>Reads the three files from the folder; a missing file leaves its part empty.</summary>
        public static Title Load(string folder)
        {
            var title = new Title();
            string titleDataPath = Path.Combine(folder, "TitleData.json");
            if (File.Exists(titleDataPath))
            {
                var values = PlainJson.Parse(File.ReadAllText(titleDataPath)) as JsonObject;
                if (values != null)
                {
                    foreach (var pair in values)
                    {
                        // Title data values are strings; the file may hold them as JSON for reading ease.
                        title.TitleData[pair.Key] = pair.Value as string ?? PlainJson.Serialize(pair.Value);
                    }
                }
            }

            string catalogPath = Path.Combine(folder, "Catalog.json");
            if (File.Exists(catalogPath))
            {
                var catalog = PlainJson.Parse(File.ReadAllText(catalogPath)) as JsonObject;
                if (catalog != null)
                {
                    object version;
                    if (catalog.TryGetValue("CatalogVersion", out version) && version is string)
                    {
                        title.CatalogVersion = (string) version;
                    }
                    object items;
                    if (catalog.TryGetValue("Items", out items))
                    {
                        title.Catalog = PlainJson.Convert<List<CatalogItem>>(items) ?? new List<CatalogItem>();
                    }
                }
                foreach (var item in title.Catalog)
                {
                    item.CatalogVersion = item.CatalogVersion ?? title.CatalogVersion;
                }
            }

            string settingsPath = Path.Combine(folder, "TitleSettings.json");
            if (File.Exists(settingsPath))
            {
                title.Settings = PlainJson.Convert<TitleSettings>(PlainJson.Parse(File.ReadAllText(settingsPath))) ?? new TitleSettings();
            }
            return title;
        }

        public CatalogItem FindItem(string itemId)
        {
            return Catalog.FirstOrDefault(i => i.ItemId == itemId);
        }

        public VirtualCurrencyDefinition FindCurrency(string code)
        {
            return Settings.VirtualCurrencies.FirstOrDefault(c => c.Code == code);
        }

        /// <summary>A title data value read as plain JSON (a JsonObject for an object), or null when absent.</summary>
        public object ReadTitleJson(string key)
        {
            string raw;
            if (!TitleData.TryGetValue(key, out raw) || string.IsNullOrEmpty(raw))
            {
                return null;
            }
            try
            {
                return PlainJson.Parse(raw);
            }
            catch (Exception)
            {
                return raw;
            }
        }
    }
}

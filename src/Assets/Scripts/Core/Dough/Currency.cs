/*
 * The player's wallet. It keeps one balance per currency, saved on the device under
 * GetDataStorageSaveName, and announces every change through SignalOnCurrencyChange with the new
 * balance, the difference and the screen position the change came from. The *Local methods change
 * the balances on the device only, for rewards and payments the server books through its own
 * calls. AddCurrency and SpendCurrency also tell the server through its addUserCurrency and
 * subtractUserCurrency functions. A spend larger than the balance is refused and changes nothing.
 * The server's balances replace the local ones through SetCurrency whenever they arrive. The class
 * also holds the server's price table (PriceDefinition) and catalog bundles, and the mapping
 * between the server's two-letter currency codes and CurrencyID.
 */
using System;
using System.Collections.Generic;
using DorlaVia.Saving;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.ClientModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Core.Dough
{
    public class Currency : Singleton<Currency>
    {
        /// <summary>
        /// Server currency code to save ID. Currencies missing here exist on the device only.
        /// </summary>
        private static readonly Dictionary<string, string> _abbreviations = new Dictionary<string, string>
        {
            { "CN", CurrencyUtils.IDToSaveID(CurrencyID.Coins) },
            { "DM", CurrencyUtils.IDToSaveID(CurrencyID.Diamonds) },
            { "EP", CurrencyUtils.IDToSaveID(CurrencyID.Energy) }
        };

        private static readonly Dictionary<string, string> _abbreviationsRev = new Dictionary<string, string>
        {
            { CurrencyUtils.IDToSaveID(CurrencyID.Coins), "CN" },
            { CurrencyUtils.IDToSaveID(CurrencyID.Diamonds), "DM" },
            { CurrencyUtils.IDToSaveID(CurrencyID.Energy), "EP" }
        };

        private static readonly Dictionary<string, CurrencyID> _abbreviationToCurrencyID = new Dictionary<string, CurrencyID>
        {
            { "CN", CurrencyID.Coins },
            { "DM", CurrencyID.Diamonds },
            { "EP", CurrencyID.Energy }
        };

        /// <summary>
        /// Keys of the price table, shared by the title data PriceDefinition and the server's
        /// PayFromPriceTable.
        /// </summary>
        private static readonly Dictionary<PriceNames, string> _priceNameAbbreviations = new Dictionary<PriceNames, string>
        {
            { PriceNames.RevivePrice, "RP" },
            { PriceNames.CommonCardPrice, "CCP" },
            { PriceNames.RareCardPrice, "RCP" },
            { PriceNames.EpicCardPrice, "ECP" },
            { PriceNames.LegendaryCardPrice, "LCP" },
            { PriceNames.SwitchCardPrice, "SCP" },
            { PriceNames.FoodBasePrice, "FBP" },
            { PriceNames.CreateClanFee, "CCF" }
        };

        public CurrencyDefinition[] CurrencyDefinitions = new CurrencyDefinition[0];

        /// <summary>
        /// Colour of price texts that are not a price, such as "N/A".
        /// </summary>
        public Color FreeTextColor = Color.white;

        private readonly Signal<CurrencyID, long, long, Vector3> _signalOnCurrencyChange = new Signal<CurrencyID, long, long, Vector3>();

        private JSDataStorage<CurrencySaveData> _dataStorage;
        private Dictionary<CurrencyID, long> _balances;
        private readonly Dictionary<string, CurrencyAmount> _prices = new Dictionary<string, CurrencyAmount>();
        private readonly Dictionary<string, BundleInfo> _bundles = new Dictionary<string, BundleInfo>();

        /// <summary>
        /// Listeners get the currency, its new balance, the change (negative for a spend) and the
        /// screen position the change came from (zero when none was given).
        /// </summary>
        public Signal<CurrencyID, long, long, Vector3> SignalOnCurrencyChange
        {
            get { return _signalOnCurrencyChange; }
        }

        public Dictionary<string, string> Abbreviations
        {
            get { return _abbreviations; }
        }

        public Dictionary<string, string> AbbreviationsRev
        {
            get { return _abbreviationsRev; }
        }

        public Dictionary<string, CurrencyID> AbbreviationToCurrencyID
        {
            get { return _abbreviationToCurrencyID; }
        }

        /// <summary>
        /// True once the server catalog's bundles have been loaded.
        /// </summary>
        public bool IsLoadedFromServer { get; private set; }

        public long Coins
        {
            get { return GetCurrency(CurrencyID.Coins); }
            set { SetBalance(CurrencyID.Coins, value, Vector3.zero); }
        }

        public long Diamonds
        {
            get { return GetCurrency(CurrencyID.Diamonds); }
            set { SetBalance(CurrencyID.Diamonds, value, Vector3.zero); }
        }

        protected virtual string GetDataStorageSaveName
        {
            get { return "currency"; }
        }

        protected override void Awake()
        {
            base.Awake();
            LoadBalances();
        }

        #region Balances

        public long GetCurrency(CurrencyID id)
        {
            long value;
            return Balances.TryGetValue(id, out value) ? value : 0;
        }

        public bool HasEnoughCurrency(CurrencyAmount amount)
        {
            return HasEnoughCurrency(amount.ID, amount.Value);
        }

        public bool HasEnoughCurrency(CurrencyID id, long value)
        {
            return GetCurrency(id) >= value;
        }

        /// <summary>
        /// Takes the balance the server holds. Values from the server replace the local ones.
        /// </summary>
        public void SetCurrency(CurrencyID id, long value)
        {
            SetBalance(id, value, Vector3.zero);
            Save();
        }

        public void AddCurrencyLocal(CurrencyAmount amount)
        {
            AddCurrencyLocal(amount.ID, amount.Value, Vector3.zero);
        }

        public void AddCurrencyLocal(CurrencyID id, long value)
        {
            AddCurrencyLocal(id, value, Vector3.zero);
        }

        public void AddCurrencyLocal(CurrencyID id, long value, Vector3 position)
        {
            SetBalance(id, GetCurrency(id) + value, position);
        }

        /// <summary>
        /// Returns false, changing nothing, when the balance is smaller than the amount.
        /// </summary>
        public bool SpendCurrencyLocal(CurrencyAmount amount)
        {
            return SpendCurrencyLocal(amount.ID, amount.Value);
        }

        public bool SpendCurrencyLocal(CurrencyID id, long value)
        {
            long balance = GetCurrency(id);
            if (balance < value)
            {
                Debug.LogWarningFormat("[Currency] Cannot spend {0} {1}, the balance is {2}.", value, id, balance);
                return false;
            }
            SetBalance(id, balance - value, Vector3.zero);
            return true;
        }

        /// <summary>
        /// Adds on the device and asks the server to add the same amount.
        /// </summary>
        public void AddCurrency(CurrencyAmount amount, bool save = false)
        {
            AddCurrency(amount.ID, amount.Value, Vector3.zero, save);
        }

        public void AddCurrency(CurrencyAmount amount, Vector3 position, bool save = false)
        {
            AddCurrency(amount.ID, amount.Value, position, save);
        }

        public void AddCurrency(CurrencyID id, long value, bool save = false)
        {
            AddCurrency(id, value, Vector3.zero, save);
        }

        public void AddCurrency(CurrencyID id, long value, Vector3 position, bool save = false)
        {
            AddCurrencyLocal(id, value, position);
            string code;
            if (TryGetServerCode(id, out code))
            {
                Singleton<PlayfabManager>.Instance.AddCurrency(code, (int) value);
            }
            if (save)
            {
                Save();
            }
        }

        /// <summary>
        /// Coins won with an animation starting at the given position.
        /// </summary>
        public void AddCoins(long value, Vector3 position, bool save)
        {
            AddCurrency(CurrencyID.Coins, value, position, save);
        }

        /// <summary>
        /// Spends on the device and asks the server to subtract the same amount. A spend larger
        /// than the balance is refused before the server is asked, and returns false.
        /// </summary>
        public bool SpendCurrency(CurrencyAmount amount, bool save = false)
        {
            return SpendCurrency(amount.ID, amount.Value, save);
        }

        public bool SpendCurrency(CurrencyID id, long value, bool save = false)
        {
            if (!SpendCurrencyLocal(id, value))
            {
                return false;
            }
            string code;
            if (TryGetServerCode(id, out code))
            {
                Singleton<PlayfabManager>.Instance.SubtractCurrency(code, (int) value);
            }
            if (save)
            {
                Save();
            }
            return true;
        }

        /// <summary>
        /// Adds rewards the server has already booked (chest contents, match rewards), so by
        /// default only the device's balances change; sync also asks the server to add them.
        /// </summary>
        public void AddCurrencies(List<CurrencyAmount> amounts, bool save = false, bool sync = false)
        {
            for (int i = 0; i < amounts.Count; i++)
            {
                if (sync)
                {
                    AddCurrency(amounts[i]);
                }
                else
                {
                    AddCurrencyLocal(amounts[i]);
                }
            }
            if (save)
            {
                Save();
            }
        }

        /// <summary>
        /// Announces the current balance again, with no difference, so displays redraw.
        /// </summary>
        public void RefreshDisplayValue(CurrencyID id)
        {
            _signalOnCurrencyChange.Dispatch(id, GetCurrency(id), 0, Vector3.zero);
        }

        public void Save()
        {
            if (_dataStorage == null)
            {
                LoadBalances();
            }
            List<CurrencyAmount> amounts = _dataStorage.Data.Amounts;
            amounts.Clear();
            foreach (var balance in Balances)
            {
                amounts.Add(new CurrencyAmount(balance.Key, balance.Value));
            }
            _dataStorage.Save();
        }

        public CurrencyDefinition GetCurrencyDefinition(CurrencyID id)
        {
            for (int i = 0; i < CurrencyDefinitions.Length; i++)
            {
                if (CurrencyDefinitions[i] != null && CurrencyDefinitions[i].ID == id)
                {
                    return CurrencyDefinitions[i];
                }
            }

            // A currency that was not set up gets a definition without art, kept for later calls.
            var definition = new CurrencyDefinition { ID = id };
            var definitions = new List<CurrencyDefinition>(CurrencyDefinitions) { definition };
            CurrencyDefinitions = definitions.ToArray();
            return definition;
        }

        private Dictionary<CurrencyID, long> Balances
        {
            get
            {
                if (_balances == null)
                {
                    LoadBalances();
                }
                return _balances;
            }
        }

        private void LoadBalances()
        {
            _dataStorage = new JSDataStorage<CurrencySaveData>(GetDataStorageSaveName, "penize");
            _balances = new Dictionary<CurrencyID, long>();
            List<CurrencyAmount> amounts = _dataStorage.Data.Amounts;
            for (int i = 0; i < amounts.Count; i++)
            {
                _balances[amounts[i].ID] = amounts[i].Value;
            }
        }

        private void SetBalance(CurrencyID id, long value, Vector3 position)
        {
            long difference = value - GetCurrency(id);
            Balances[id] = value;
            _signalOnCurrencyChange.Dispatch(id, value, difference, position);
        }

        private bool TryGetServerCode(CurrencyID id, out string code)
        {
            if (_abbreviationsRev.TryGetValue(CurrencyUtils.IDToSaveID(id), out code))
            {
                return true;
            }
            Debug.LogWarningFormat("[Currency] {0} is not a server currency; the change stays on this device.", id);
            return false;
        }

        #endregion

        #region Prices

        /// <summary>
        /// Reads the title data PriceDefinition: an object whose keys are the price abbreviations
        /// (see GetPriceNameAbbreviations) and whose values are amounts in the form
        /// ParseCurrencyAmount reads, for example {"RP":{"ID":"DM","Amount":10}}.
        /// </summary>
        public void SetPriceTitleData(string rawData)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            if (jData == null)
            {
                Debug.LogError("[Currency] Price definition is empty.");
                return;
            }

            _prices.Clear();
            foreach (var entry in jData)
            {
                var jAmount = entry.Value as JsonObject;
                CurrencyAmount price = jAmount != null ? ParseCurrencyAmount(jAmount) : null;
                if (price == null)
                {
                    Debug.LogErrorFormat("[Currency] Price {0} cannot be read.", entry.Key);
                    continue;
                }
                _prices[entry.Key] = price;
            }
        }

        /// <summary>
        /// A copy of the price, so callers may change it; null, with an error, when the table
        /// has no such price.
        /// </summary>
        public static CurrencyAmount GetPrice(PriceNames priceName)
        {
            CurrencyAmount price;
            string abbreviation = GetPriceNameAbbreviations(priceName);
            if (abbreviation == null || !Instance._prices.TryGetValue(abbreviation, out price))
            {
                Debug.LogErrorFormat("[Currency] Price {0} is not loaded.", priceName);
                return null;
            }
            return price.Copy();
        }

        /// <summary>
        /// The price's key in the price table, or null for a price that has none.
        /// </summary>
        public static string GetPriceNameAbbreviations(PriceNames priceName)
        {
            string abbreviation;
            return _priceNameAbbreviations.TryGetValue(priceName, out abbreviation) ? abbreviation : null;
        }

        /// <summary>
        /// Reads {"ID": currency, "Amount": number}, where the currency is a server code ("CN")
        /// or a save ID ("Coins"). Returns null when the currency is unknown or the amount
        /// missing.
        /// </summary>
        public static CurrencyAmount ParseCurrencyAmount(JsonObject jData)
        {
            object id;
            object amount;
            if (!jData.TryGetValue("ID", out id) || !jData.TryGetValue("Amount", out amount) || id == null || amount == null)
            {
                return null;
            }

            string name = Convert.ToString(id);
            string saveID;
            if (!_abbreviations.TryGetValue(name, out saveID))
            {
                saveID = name;
            }

            CurrencyID currencyID = CurrencyUtils.SaveIDtoID(saveID);
            if (currencyID == CurrencyID.Undefined)
            {
                return null;
            }
            return new CurrencyAmount(currencyID, Convert.ToInt64(amount));
        }

        #endregion

        #region Bundles

        /// <summary>
        /// Builds a BundleInfo for each catalog item that is a bundle: its bundled currencies and
        /// items, its virtual-currency prices and its custom data.
        /// </summary>
        public void LoadBundles(List<CatalogItem> catalogItems)
        {
            _bundles.Clear();
            foreach (var item in catalogItems)
            {
                if (item.Bundle == null)
                {
                    continue;
                }

                var info = new BundleInfo { ID = item.ItemId };
                if (item.Bundle.BundledVirtualCurrencies != null)
                {
                    foreach (var currency in item.Bundle.BundledVirtualCurrencies)
                    {
                        CurrencyID id;
                        if (_abbreviationToCurrencyID.TryGetValue(currency.Key, out id))
                        {
                            CurrencyAmount.AddCurrencyAmount(ref info.ContentCurrencies, id, currency.Value);
                        }
                    }
                }

                if (item.Bundle.BundledItems != null)
                {
                    foreach (var itemId in item.Bundle.BundledItems)
                    {
                        int count;
                        info.ContentItems.TryGetValue(itemId, out count);
                        info.ContentItems[itemId] = count + 1;
                    }
                }

                if (item.VirtualCurrencyPrices != null)
                {
                    foreach (var price in item.VirtualCurrencyPrices)
                    {
                        CurrencyID id;
                        if (_abbreviationToCurrencyID.TryGetValue(price.Key, out id))
                        {
                            info.VirtualPrices.Add(new CurrencyAmount(id, price.Value));
                        }
                    }
                }

                if (!string.IsNullOrEmpty(item.CustomData))
                {
                    var customData = PlayFabSimpleJson.DeserializeObject<JsonObject>(item.CustomData);
                    if (customData != null)
                    {
                        foreach (var entry in customData)
                        {
                            info.CustomData[entry.Key] = Convert.ToString(entry.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }

                _bundles[item.ItemId] = info;
            }
            IsLoadedFromServer = true;
        }

        /// <summary>
        /// The bundle with the given catalog item ID (also the store product ID), or null.
        /// </summary>
        public BundleInfo GetBundleInfo(string bundleID)
        {
            BundleInfo info;
            return bundleID != null && _bundles.TryGetValue(bundleID, out info) ? info : null;
        }

        #endregion
    }

    /// <summary>
    /// The balances as saved on the device.
    /// </summary>
    [Serializable]
    public class CurrencySaveData : ASaveObject
    {
        public List<CurrencyAmount> Amounts = new List<CurrencyAmount>();

        public override void WriteDefaults()
        {
            Amounts = new List<CurrencyAmount>();
        }
    }
}

/*
 * Keeps the subscription catalogue and the player's active subscriptions, and turns a store
 * receipt into a renewal request to PlayfabManager. SubscriptionDefs and ActiveSubscriptions are
 * lazily created dictionaries, and assigning either one dispatches OnSubscriptionDataUpdated so
 * listeners can refresh. Assigning SubscriptionDefs first runs ABTestFilterSubscriptions, so the
 * field ABTestFilterOnlySubsWithNumOfDays must already hold its value at that moment.
 * RenewIfPossible checks IAPManager products against the definition keys and sends the purchase
 * time of the first usable receipt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.Json;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Data.Subscriptions {
    /// <summary>
    /// Serializable record held as the values of ActiveSubscriptions; nothing in this class reads
    /// or checks its fields.
    /// </summary>
    [Serializable]
    public class SubscriptionUserData {
        public int NumOfDays;
        public string Currency;
        public int AmountPerDay;

        public long StartTime;
        public long LastClaimTime;
    }

    public class SubscriptionsManager : Singleton<SubscriptionsManager> {
        private Dictionary<string, SubscriptionDefinition> _subscriptionDefs;
        /// <summary>
        /// The getter never returns null: an unset or null-assigned field is replaced with a new
        /// empty dictionary on the next read.
        /// </summary>
        public Dictionary<string, SubscriptionDefinition> SubscriptionDefs {
            get {
                if (_subscriptionDefs == null) {
                    _subscriptionDefs = new Dictionary<string, SubscriptionDefinition>();
                }
                return _subscriptionDefs;
            }
            // The filter removes entries from the assigned dictionary object itself, and it runs
            // before the dispatch so listeners only see the filtered set.
            set {
                _subscriptionDefs = value;
                ABTestFilterSubscriptions();
                OnSubscriptionDataUpdated.Dispatch();
            }
        }

        private Dictionary<string, SubscriptionUserData> _activeSubscriptions;
        public Dictionary<string, SubscriptionUserData> ActiveSubscriptions {
            get {
                if (_activeSubscriptions == null) {
                    _activeSubscriptions = new Dictionary<string, SubscriptionUserData>();
                }
                return _activeSubscriptions;
            }
            // Unlike SubscriptionDefs, this setter applies no filter and only notifies listeners.
            set {
                _activeSubscriptions = value;
                OnSubscriptionDataUpdated.Dispatch();
            }
        }

        /// <summary>
        /// Zero or negative turns the filter off. A later change needs an explicit
        /// ABTestFilterSubscriptions call, because filtering otherwise runs only when
        /// SubscriptionDefs is assigned.
        /// </summary>
        public int ABTestFilterOnlySubsWithNumOfDays = -1;
        
        public int ActiveSubscriptionsVersion = -1;

        public Signal OnSubscriptionDataUpdated = new Signal();

        /// <summary>
        /// True only when IAPManager knows the product and that product holds a receipt.
        /// </summary>
        public bool IsActive(string productId) {
            var iapManager = Singleton<IAPManager>.Instance;
            Product product = iapManager.GetProduct(productId);
            return product != null && product.hasReceipt;
        }
        
        /// <summary>
        /// Returns true after sending at most one renewal. Receipts that lack a string "Payload"
        /// are logged and skipped, and the search moves on to the next key.
        /// </summary>
        public bool RenewIfPossible() {
            bool renewed = false;

            IAPManager iapManager = Singleton<IAPManager>.Instance;

            if (SubscriptionDefs == null && SubscriptionDefs.Count < 1) {
                return false;
            }
            
            StringBuilder sb = new StringBuilder();
            // Keys are visited in reverse of the dictionary's enumeration order, and the first
            // product with a usable receipt wins.
            foreach (var productID in SubscriptionDefs.Keys.Reverse()) {
                Product product = iapManager.GetProduct(productID);
                if (product != null && product.hasReceipt) {
                    sb.AppendLine("Receipt found for " + productID);

                    var receipt = product.receipt;
                    var receiptDict = JsonWrapper.DeserializeObject<JsonObject>(product.receipt);

                    // FROM https://docs.unity3d.com/Manual/UnityIAPAdvancedTopics.html
                    // The store-specific details of the purchase (including the original price of the item)
                    // are always found from the "Payload" in the receipt.Therefore you should retrieve this
                    // from the receipt before you store it or use it to unlock content.

                    object payload;
                    if (receiptDict.TryGetValue("Payload", out payload) && payload is string) {
                        sb.AppendLine("Payload found");

                        var receiptPayloadObj = JsonWrapper.DeserializeObject<JsonObject>((string)payload);
                        
                        // Check milliseconds since 1970 (to be same from both JAVA and PC implementation)
                        long purchaseTime = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
                        object jsonPayloadObj;
                        // purchaseTime stays at the current UTC time in milliseconds unless the
                        // payload has a "json" string containing "purchaseTime". For example, 1.5
                        // seconds past the epoch gives 1500.
                        if (receiptPayloadObj.TryGetValue("json", out jsonPayloadObj)) {
                            var jsonPayload = JsonWrapper.DeserializeObject<JsonObject>((string)jsonPayloadObj);
                            if (jsonPayload.ContainsKey("purchaseTime")) {
                                sb.AppendLine("PurchaseTime found!");
                                purchaseTime = Convert.ToInt64(jsonPayload["purchaseTime"]);
                            } else {
                                sb.AppendLine("PurchaseTime NOT found!");
                                sb.AppendLine("Payload: " + JsonWrapper.SerializeObject(jsonPayload));
                            }
                        }

                        renewed = true;

                        // The break limits each call to a single renewal request.
                        PlayfabManager.Instance.RenewSubscription(productID, purchaseTime);
                        break;
                    } else {
                        sb.AppendLine("Payload not found!");
                    }
                }
            }
            // All trace lines collected above go out together as one log entry, and only if any
            // were written.
            if (sb.Length > 0) {
                Debug.LogError(sb);
            }
            return renewed;
        }

        /// <summary>
        /// Removes every definition whose NumOfDays differs from the filter value. For example, a
        /// value of 7 keeps only the 7-day subscriptions.
        /// </summary>
        public void ABTestFilterSubscriptions() {
            if (ABTestFilterOnlySubsWithNumOfDays <= 0) {
                return;
            }

            // Keys are collected first because removing entries from a Dictionary while
            // enumerating it throws InvalidOperationException.
            List<string> subscriptionsToRemove = new List<string>();
            foreach (var keyValuePair in SubscriptionDefs) {
                if (keyValuePair.Value.NumOfDays != ABTestFilterOnlySubsWithNumOfDays) {
                    subscriptionsToRemove.Add(keyValuePair.Key);
                }
            }

            foreach (string subId in subscriptionsToRemove) {
                SubscriptionDefs.Remove(subId);
            }
        }
    }
}

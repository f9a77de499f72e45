/*
 * Keeps the special offers the server sends, starts one refresh timer per offer through the shared
 * QUAROVIOTimerManager reference, and removes offers by ID. TimeRemaining asks that same timer holder
 * for the offer that expires first. Each ServerSpecialOffer is built from loose server values: the
 * type string is parsed into the enum, the price is read from a JSON object, and the content
 * object is read differently for each type. SeasonDefCondensed and MatchDefCondensed are plain
 * field holders with no logic.
 */
using System.Collections.Generic;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Timers;
using PlayFab.Json;

namespace Assets.Scripts.Playfab
    {

    public class ServerSpecialOfferManager : DorlaVia.Utils.Singleton<ServerSpecialOfferManager>
        {

        public List<ServerSpecialOffer> AvailableOffers = new List<ServerSpecialOffer>();

        /// <summary>
        /// Returns 0 both when no timer holder exists and when the holder itself reports 0, so
        /// callers cannot tell the two cases apart.
        /// </summary>
        public int TimeRemaining
            {
            get
                {
                if (QUAROVIOTimerManager.ServerSpecialOfferTimersRef != null)
                    {
                    return QUAROVIOTimerManager.ServerSpecialOfferTimersRef.GetRemainingTimeFirstExpired();
                    }
                else
                    {
                    return 0;
                    }
                }
            }

        //------------------------------------------------------------------------------
        /// <summary>
        ///     server recommends timer durations for automatically refreshing the
        ///     special offers that it provides
        /// </summary>
        public void StartSpecialOfferTimers()
            {
            // Each offer's timer is keyed by its ID and seeded with the TimeRemaining the server
            // sent. If the timer holder is null, no timer is started and the loop still runs to
            // the end.
            for (int i = 0; i < AvailableOffers.Count; ++i)
                {
                if (QUAROVIOTimerManager.ServerSpecialOfferTimersRef != null)
                    {
                    QUAROVIOTimerManager.ServerSpecialOfferTimersRef.StartServerSpecialOfferTimer(AvailableOffers[i].ID
                        , AvailableOffers[i].TimeRemaining);
                    }
                }
            }

        //------------------------------------------------------------------------------
        /// <summary>
        ///     Remove an offer from the list of offers
        /// </summary>
        /// <param name="offerID">The ID of the offer we want to remove</param>
        public void RemoveSpecialOfferFromList(string offerID)
            {
            // Walks backwards and stops at the first match, so if two offers share an ID only the
            // later one is removed. An unknown ID leaves the list unchanged.
            for (int i = AvailableOffers.Count - 1; i >= 0; --i)
                {
                if (AvailableOffers[i].ID == offerID)
                    {
                    AvailableOffers.RemoveAt(i);
                    break;
                    }
                }
            }

        /// <summary>
        ///     data structure that holds information about a special offer
        /// </summary>
        public class ServerSpecialOffer
            {
            public enum ServerSpecialOfferType
                {
                Chest,
                Card,
                CoinsIncome,
                NoChestTimers,
                TailoredCard
                }

            public string ID;
            public ServerSpecialOfferType Type;

            public ChestID ChestContent;
            public CardOffer CardContent;

            public ServerSpecialOfferPrice Price;

            public int CoinMultiplier;
            public int EffectDuration;
            public int TimeRemaining;
            public int Discount;

            public ServerSpecialOffer(string id, string type, object content, int timeRemaining, object price, int effectDur, int coinMultiplier, int discount)
                {
                ID = id;
                // Parsing ignores case, so "chest" and "CHEST" both give Chest. A string that
                // matches no member makes Enum.Parse throw ArgumentException.
                Type = (ServerSpecialOfferType) System.Enum.Parse(typeof(ServerSpecialOfferType), type, true);
                TimeRemaining = timeRemaining;

                // The price must be a JsonObject with "from" and "to" keys. Convert.ToInt32
                // accepts whichever numeric type the JSON parser boxed.
                JsonObject priceJson = price as JsonObject;
                Price = new ServerSpecialOfferPrice();
                Price.From = System.Convert.ToInt32(priceJson["from"]);
                Price.To = System.Convert.ToInt32(priceJson["to"]);

                // Only the fields for the parsed type are set; the rest keep their defaults (null,
                // 0). For example, a Chest offer has CoinMultiplier and EffectDuration left at 0.
                if (Type == ServerSpecialOfferType.Chest)
                    {
                    ChestContent = ChestIDUtils.ChestStringToID(content.ToString());
                    Discount = discount;
                    }
                else if (Type == ServerSpecialOfferType.Card || Type == ServerSpecialOfferType.TailoredCard)
                    {
                    // Card and TailoredCard offers expect an object whose "id" is a string and
                    // whose "amount" is numeric.
                    JsonObject cardJson = content as JsonObject;

                    CardContent = new CardOffer();

                    CardContent.cardID = CardIDUtils.ToEnum((string) cardJson["id"]);

                    CardContent.numBought = System.Convert.ToInt32(cardJson["amount"]);
                    Discount = discount;
                    }
                else if (Type == ServerSpecialOfferType.CoinsIncome)
                    {
                    EffectDuration = effectDur;
                    CoinMultiplier = coinMultiplier;
                    }
                else
                    {
                    // NoChestTimers is the only remaining member, and it uses only the effect
                    // duration. Discount and CoinMultiplier stay 0.
                    EffectDuration = effectDur;
                    }
                }

            public struct ServerSpecialOfferPrice
                {
                public int From;
                public int To;
                }
            }
        }

    /// <summary>
    /// Public fields only. m holds this season's MatchDefCondensed entries.
    /// </summary>
    public class SeasonDefCondensed
    {
        public int eq;
        public int ts;
        public string cRew;
        public string bg;
        public List<MatchDefCondensed> m;
        public int rMin;
        public int rMax;
    }
    public class MatchDefCondensed
    {
        public string n;
        /// <summary>
        /// Entries are untyped, so readers must cast each one.
        /// </summary>
        public List<object> o;
    }
}

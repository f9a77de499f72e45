/*
 * Holds special offers built from PlayFab JSON values, starts a countdown timer for each one, and
 * removes offers by ID. Each offer holds either a chest or a card bundle, together with a price
 * pair, a duration and a discount.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Managers;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards.Presets;
using PlayFab.ClientModels;
using UnityEngine;
using Assets.Scripts.Timers;
using PlayFab.Json;

namespace Assets.Scripts.Playfab
{
public class ServerSpecialOfferManager : Singleton<ServerSpecialOfferManager>
{
    public List<ServerSpecialOffer> AvailableOffers = new List<ServerSpecialOffer>();

    public class ServerSpecialOffer
    {
        public string ID;
        
        public ServerSpecialOfferType Type;
        public enum ServerSpecialOfferType
        {
            Chest,
            Card
        }

        public ChestID ChestContent;
        public CardOffer CardContent;
        
        public struct ServerSpecialOfferPrice
        {
            public int From, To;
        }
        
        public ServerSpecialOfferPrice Price;

        public int HourDuration;
        public int TimeRemaining;
        
        public int Discount;
        
        /// <summary>
        /// The type is parsed case-insensitively, and an unknown type throws. Chest content is read
        /// as a chest string. Card content must be a JsonObject with "id" and "amount", and price a
        /// JsonObject with "from" and "to".
        /// </summary>
        public ServerSpecialOffer(string id, string type, object content, int hoursDuration, int timeRemaining, object price, int discount)
        {
            ID = id;
            Type = (ServerSpecialOfferType)Enum.Parse(typeof(ServerSpecialOfferType), type, true);
            
            if (Type == ServerSpecialOfferType.Chest)
            {
                ChestContent = ChestIDUtils.ChestStringToID(content.ToString());
            }
            else
            {
                JsonObject info = content as JsonObject;
                CardContent = new CardOffer();
                CardContent.cardID = CardIDUtils.ToEnum((string)info["id"]);
                CardContent.numBought = Convert.ToInt32(info["amount"]);
            }
            
            JsonObject parsedPrice = price as JsonObject;
            Price = new ServerSpecialOfferPrice();
            Price.From = Convert.ToInt32(parsedPrice["from"]);
            Price.To = Convert.ToInt32(parsedPrice["to"]);
            
            HourDuration = hoursDuration;
            TimeRemaining = timeRemaining;
            Discount = discount;
        }
    }

    public void StartSpecialOfferTimers()
    {
        // No timers start when the timer manager reference is null; the offers stay in the list
        // either way.
        for (int i = 0; i < AvailableOffers.Count; i++)
        {
            if (QUAROVIOTimerManager.ServerSpecialOfferTimersRef != null)
            {
                QUAROVIOTimerManager.ServerSpecialOfferTimersRef.StartServerSpecialOfferTimer(AvailableOffers[i].ID, AvailableOffers[i].TimeRemaining);
            }
        }
    }

    public void RemoveSpecialOfferFromList(string offerID)
    {
        // Scans from the end and stops at the first hit, so only the last offer with that ID is
        // removed.
        for (int i = AvailableOffers.Count - 1; i >= 0; i--)
        {
            if (AvailableOffers[i].ID == offerID)
            {
                AvailableOffers.RemoveAt(i);
                break;
            }
        }
    }
}
}

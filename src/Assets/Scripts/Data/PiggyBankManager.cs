/*
 * The piggy bank: coins the player spends are saved into it, up to the current tier's capacity,
 * and breaking it (by a purchase, or once for free in its tutorial) hands the saved coins over.
 * The server keeps the same balance and sends it with the user data (Balance, CurrentTier,
 * CreationTime, DataVersion); those assignments raise the same signals as local changes. Spends
 * that happen while IsSupressedSemaphor is set, such as balance resyncs and payments the caller
 * adds itself through AddCoinsLimited, are not saved into it.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class PiggyBankManager : Singleton<PiggyBankManager>
    {
        private static readonly PiggyBankTierDefinition UnknownTier = new PiggyBankTierDefinition();

        /// <summary>
        /// Free breaks offered until the piggy bank tutorial has been played.
        /// </summary>
        public int FreeUses = 1;

        /// <summary>
        /// Coins one watched video adds (PigFeedAmt in the app data).
        /// </summary>
        public int FeedAmount;

        /// <summary>
        /// While set, coin spends are not saved into the piggy bank.
        /// </summary>
        public bool IsSupressedSemaphor;

        /// <summary>
        /// Version of the server data last applied; older data is ignored.
        /// </summary>
        public uint DataVersion;

        public DateTime CreationTime = DateTime.UtcNow;

        public List<string> TierIDs = new List<string>();
        public Dictionary<string, PiggyBankTierDefinition> TierDefinitions = new Dictionary<string, PiggyBankTierDefinition>();

        private readonly Signal<int, int> _signalOnPiggyBankBalanceChanged = new Signal<int, int>();
        private readonly Signal<bool> _signalOnPiggyBankFull = new Signal<bool>();
        private readonly Signal<int> _signalOnPiggyBankTierChanged = new Signal<int>();

        private int _balance;
        private int _currentTier;
        private int _freeUsesTaken;

        /// <summary>
        /// New balance, then old balance.
        /// </summary>
        public Signal<int, int> SignalOnPiggyBankBalanceChanged
        {
            get { return _signalOnPiggyBankBalanceChanged; }
        }

        public Signal<bool> SignalOnPiggyBankFull
        {
            get { return _signalOnPiggyBankFull; }
        }

        public Signal<int> SignalOnPiggyBankTierChanged
        {
            get { return _signalOnPiggyBankTierChanged; }
        }

        public int Balance
        {
            get { return _balance; }
            set { SetBalance(value, true); }
        }

        /// <summary>
        /// Index into TierIDs.
        /// </summary>
        public int CurrentTier
        {
            get { return _currentTier; }
            set
            {
                bool wasFull = IsFull;
                _currentTier = value;
                _signalOnPiggyBankTierChanged.Dispatch(value);
                if (wasFull != IsFull)
                {
                    _signalOnPiggyBankFull.Dispatch(IsFull);
                }
            }
        }

        /// <summary>
        /// Null while the tier definitions have not arrived.
        /// </summary>
        public string CurrentTierID
        {
            get { return TierIDs != null && _currentTier >= 0 && _currentTier < TierIDs.Count ? TierIDs[_currentTier] : null; }
        }

        /// <summary>
        /// An empty definition (no product, no limit) while the current tier is unknown.
        /// </summary>
        public PiggyBankTierDefinition CurrentTierDefinition
        {
            get
            {
                PiggyBankTierDefinition definition;
                string tierID = CurrentTierID;
                if (tierID != null && TierDefinitions != null && TierDefinitions.TryGetValue(tierID, out definition) && definition != null)
                {
                    return definition;
                }
                return UnknownTier;
            }
        }

        public bool IsFull
        {
            get
            {
                int capacity = CurrentTierDefinition.capacity;
                return capacity > 0 && _balance >= capacity;
            }
        }

        public int FreeUsesRemaining
        {
            get { return GlobalData.HintsData.Tutorial14Played ? 0 : Math.Max(0, FreeUses - _freeUsesTaken); }
        }

        private void OnEnable()
        {
            Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChange);
        }

        private void OnDisable()
        {
            if (Currency.Instance != null)
            {
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChange);
            }
        }

        /// <summary>
        /// Adds coins without going over the current tier's capacity; with notify false the
        /// balance changes without signals.
        /// </summary>
        public void AddCoinsLimited(int coins, bool notify)
        {
            long balance = (long) _balance + coins;
            int capacity = CurrentTierDefinition.capacity;
            if (capacity > 0 && balance > capacity)
            {
                balance = capacity;
            }
            SetBalance((int) balance, notify);
        }

        /// <summary>
        /// A watched video adds FeedAmount coins; the server adds its own through
        /// PigVideoCompleted.
        /// </summary>
        public void FeedWithVideo()
        {
            AddCoinsLimited(FeedAmount, true);
            Singleton<PlayfabManager>.Instance.PigVideoCompleted();
        }

        /// <summary>
        /// Uses up one free break.
        /// </summary>
        public void GetFreePiggy()
        {
            _freeUsesTaken++;
        }

        /// <summary>
        /// Hands the saved coins to the player, tells the server, and starts an empty piggy bank.
        /// </summary>
        public void Claim()
        {
            int coins = _balance;
            Currency.Instance.AddCurrencyLocal(CurrencyID.Coins, coins);
            Singleton<PlayfabManager>.Instance.ClaimPiggyBank(coins);
            CreationTime = DateTime.UtcNow;
            Balance = 0;
        }

        private void SetBalance(int value, bool notify)
        {
            int oldBalance = _balance;
            bool wasFull = IsFull;
            _balance = value;
            if (!notify)
            {
                return;
            }

            _signalOnPiggyBankBalanceChanged.Dispatch(value, oldBalance);
            if (wasFull != IsFull)
            {
                if (IsFull)
                {
                    FirebaseManager.LogPiggyBankFilled(CurrentTierID, (float) (DateTime.UtcNow - CreationTime).TotalHours);
                }
                _signalOnPiggyBankFull.Dispatch(IsFull);
            }
        }

        private void OnCurrencyChange(CurrencyID currencyID, long amount, long difference, Vector3 position)
        {
            if (currencyID == CurrencyID.Coins && difference < 0 && !IsSupressedSemaphor)
            {
                AddCoinsLimited((int) -difference, true);
            }
        }
    }
}

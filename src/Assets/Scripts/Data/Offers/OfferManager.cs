/*
 * A singleton that decides which RewardPack in SpecialOffers is the active special offer and
 * records the result in ActiveOfferIndex. There are two ways to choose. GetNewActualOffer scans
 * the list against purchase history, match counts and condition assets, while the special-offer
 * timer, on entering Running, selects the pack whose ID matches its TimerParam and clears the
 * choice on expiry. A separate period timer, once started through SetPeriodTimer, resets PlayFab
 * period data on expiry and empties the card offers so the shop rebuilds them. Purchased offer IDs
 * and the last purchase time are saved in GlobalData.ApplicationData, and one purchase is
 * forgotten each time HoursToRefreshOffer elapses.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Data.Subscriptions;
using Assets.Scripts.Localization;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using System.Collections.Generic;
using System.Globalization;
using DorlaVia.Timer;
using DorlaVia.Utils;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Data.Offers
{
    /* <summary>
        OfferManager.cs

        Last edited date: 2019/01/04

    Ítt lehet kezelni mindenféle limited time ajánlatot, vagy más aktiválódó-inaktiválódó dolgot.

        SpecialOffers lista
        --------------------
        Azok a SpecialOfferek kell idetenni, amiket mozgatni szeretnénk, ajánlatfelhívóként beállítani időhöz kötötten, stb.
        Meg kell adni az ID-jüket, hogy be tudjuk állítani időre. Figyelni kell a SpecialOfferTimer-re.
        Ha több, egyformán elérhető is lehetne, akkor a lista elején lévő SpecialOffer fog aktiválódni /default currently/

            SpecialOfferTimer
            --------------------
            Amennyiben tartozunk egy Offerhez, aminek az ID egyezik a Timer paraméterével, akkor
            azt mutatjuk csak.

        - pl.:
            Ha az offereknek szánt listába (SpecialOffers) 3 elemet teszünk, akkor
            elérhetők lesznek ajánlatként. A Timerrel kell intézkedni,
            hogy melyiket mutassa, ha több is elérhető lenne egyszerre.

     */

    public class OfferManager : Singleton<OfferManager>
    {
        public List<string> BoughtOffersList;
        public List<CardOffer> cardOffers;
        public NewShopWindowController Shop;
        
        public SpecialOfferTimer SpecialOfferTimer;
        /// <summary>
        /// This is the number of hours after the last recorded purchase before
        /// CheckLastBuyTimestamp drops one bought offer so it can be offered again.
        /// </summary>
        public int HoursToRefreshOffer = 36;
        public bool RewardActive;

        /// <summary>
        /// Hard-wired to true, so every enable guard in this class passes.
        /// </summary>
        public bool AreSpecialOffersEnabled { get { return true; } }

        private readonly strange.extensions.signal.impl.Signal _signalOnUpdateOffers = new strange.extensions.signal.impl.Signal();
        public strange.extensions.signal.impl.Signal SignalOnUpdateOffers { get { return _signalOnUpdateOffers; } }


        public static SpecialOfferTimer SpecialOfferTimerRef { get { return Instance != null ? Instance.SpecialOfferTimer : null; } }

        public bool RewardTimerRunning { get { return AreSpecialOffersEnabled && SpecialOfferTimerRef.State == TimerController.TimerState.Running; } }

        /// <summary>
        /// Index into SpecialOffers, with -1 meaning no offer. It is 0 until first set, so
        /// GetActualOffer returns the first pack before any scan or timer event.
        /// </summary>
        public int ActiveOfferIndex { get; private set; }

        /// <summary>
        /// Set only by SetPeriodTimer, so an expiry of a period timer started elsewhere does not
        /// reset period data.
        /// </summary>
        private bool _isPeriodSet;

        public TimerController PeriodTimer;

        public static TimerController PeriodTimerRef { get { return Instance != null ? Instance.PeriodTimer : null; } }

        public List<RewardPack> SpecialOffers;
        public List<int> BuyCardLimitsByRarity = new List<int>() { 100, 50, 10, 3 };

        public void SetPeriodTimer(double seconds)
        {
            // Does nothing when no period timer is assigned, and _isPeriodSet then stays false.
            if (PeriodTimerRef != null)
            {
                _isPeriodSet = true;
                PeriodTimerRef.StartTimer(seconds);
            }
        }

        private void OnPeriodStateChange(TimerController.TimerState state)
        {
            // Period data is reset on the server before the card offers are cleared and the shop
            // is refreshed.
            if (state == TimerController.TimerState.Expired && _isPeriodSet)
            {
                Singleton<PlayfabManager>.Instance.ResetPlayerPeriodData();
                OfferRefresh();
            }

            // A running period timer also re-reads the special-offer timer's parameter to pick the
            // active pack.
            if (state == TimerController.TimerState.Running)
            {
                SetActualOfferID();
            }
        }

        private void OnEnable()
        {
            if (AreSpecialOffersEnabled)
            {
                // SpecialOfferTimer is dereferenced without a null check here, so it must be
                // assigned before the component is enabled.
                SpecialOfferTimerRef.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
            }
            
            // The Unity boolean conversion treats a destroyed timer as absent.
            if (PeriodTimerRef)
            {
                PeriodTimerRef.SignalOnTimerStateChange.AddListener(OnPeriodStateChange);
            }
        }

        private void OnDisable()
        {
            if (SpecialOfferTimerRef != null)
            {
                SpecialOfferTimerRef.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
            }
            
            if (PeriodTimerRef)
            {
                PeriodTimer.SignalOnTimerStateChange.RemoveListener(OnPeriodStateChange);
            }
        }

        /// <summary>
        /// An existing list is cleared in place rather than replaced, so other holders of the same
        /// list also see it empty. The shop is then asked to rebuild its offers.
        /// </summary>
        private void OfferRefresh()
        {
            if (cardOffers != null)
            {
                cardOffers.Clear();
            }
            else
            {
                cardOffers = new List<CardOffer>();
            }

            if (Shop)
            {
                Shop.UpdateOffer();
            }
        }

        void OnCardTimerStateChange(TimerController.TimerState obj)
        {
            switch (obj)
            {
                case TimerController.TimerState.Undefined:
                    break;
                case TimerController.TimerState.NotRunning:
                    break;
                case TimerController.TimerState.Expired:
                    break;
                case TimerController.TimerState.Running:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("newState");
            }
        }

        private void Start()
        {
        }

        public RewardPack GetActualOffer()
        {
            if (!AreSpecialOffersEnabled)
                return null;
            // Returns the pack already chosen by a scan or by the timer, without evaluating
            // anything.
            return ActiveOfferIndex != -1 ? SpecialOffers[ActiveOfferIndex] : null;
        }


        public RewardPack GetNewActualOffer()
        {
            if (!AreSpecialOffersEnabled)
                return null;
            // Expired purchases are pruned first, so a pack may be available again in this same
            // scan.
            CheckLastBuyTimestamp();

            // List order decides ties: the first pack that passes every check becomes active. If
            // none passes, null is returned and ActiveOfferIndex is left unchanged.
            for (int i = 0; i < SpecialOffers.Count; i++)
            {
                RewardPack actual = SpecialOffers[i];
                if (actual == null) continue;
                bool levelOK = false, othersOK = false;

                // If we have bought the pack once --> don't show it again.
                if (GlobalData.ApplicationData.BoughtOffersList.Contains(actual.ID))
                {
                    continue;
                }

                // If too early to see this pack --> continue.
                if (GlobalData.StatsData.MatchesPlayedMultiplayer < actual.ShowAfterMatchesPlayed)
                {
                    continue;
                }

                // If the pack is meant for the very next game --> show it.
                if (GlobalData.StatsData.MatchesPlayedMultiplayer == actual.ShowAfterMatchesPlayed)
                {
                    levelOK = true;
                }

                // If we have at least 1 level condition for the pack --> it must meet one condition
                if (actual.LevelConditions.Length > 0 && !levelOK)
                {
                    // Any one passing level condition is enough. With a
                    // single multiple-of-5 condition and ShowAfterMatchesPlayed 3, the pack shows
                    // at 3, 5 and 10 matches, but not at 7.
                    for (int c = 0; c < actual.LevelConditions.Length && !levelOK; c++)
                    {
                        levelOK = actual.LevelConditions[c].CheckCondition();
                    }
                }

                // If levelOK is not true it means the level is too early, so we need to continue
                if (!levelOK)
                {
                    continue;
                }

                // If we have at least 1 other condition for the pack --> it must meet all of them
                if (actual.OtherConditions.Length > 0)
                {
                    othersOK = ConditionsOK(actual.OtherConditions);
                    if (!othersOK)
                    {
                        continue;
                    }
                }

                ActiveOfferIndex = i;
                return actual;
            }
            return null;
        }

        public void AddLastBoughtTimestamp(bool save)
        {
            // Stored as UTC in a fixed invariant format that CheckLastBuyTimestamp parses back.
            // Passing false for save lets the caller batch the save.
            DateTime dt = DateTime.Now.ToUniversalTime();
            GlobalData.ApplicationData.LastOfferBoughtDT = dt.ToString("MM/dd/yyyy HH:mm:ss.fff",
                CultureInfo.InvariantCulture);
            if (save)
            {
                GlobalData.ApplicationDS.Save();
            }
        }

        private bool ConditionsOK(OfferCondition[] conditionArray)
        {
            if (!AreSpecialOffersEnabled)
                return false;
            // Stops at the first failing condition; an empty array passes.
            for (int i = 0; i < conditionArray.Length; i++)
            {
                if (!conditionArray[i].CheckCondition())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The first pack whose ID equals the timer parameter becomes active; -1 is used when none
        /// matches.
        /// </summary>
        private void SetActualOfferID()
        {
            if (!AreSpecialOffersEnabled)
                return;
            string timerParam = SpecialOfferTimerRef.TimerParam;
            for (int i = 0; i < SpecialOffers.Count; i++)
            {
                RewardPack actual = SpecialOffers[i];
                if (actual == null) continue;

                if (actual.ID == timerParam)
                {
                    ActiveOfferIndex = i;
                    return;
                }
            }
            ActiveOfferIndex = -1;
        }

        private void CheckLastBuyTimestamp()
        {
            if (GlobalData.ApplicationData.BoughtOffersList.Count < 1) return;

            if (!string.IsNullOrEmpty(GlobalData.ApplicationData.LastOfferBoughtDT))
            {
                DateTime lastBuy = DateTime.Parse(GlobalData.ApplicationData.LastOfferBoughtDT, CultureInfo.InvariantCulture);

                // With 36 hours and a last purchase at 10:00 UTC, the entry is dropped after 22:00
                // UTC on the following day.
                if (lastBuy.AddHours(HoursToRefreshOffer) < DateTime.Now.ToUniversalTime())
                {
                    // Only the last entry is removed per check. If entries remain, the timestamp
                    // restarts at now, so each further entry waits another full period.
                    GlobalData.ApplicationData.BoughtOffersList.RemoveAt(GlobalData.ApplicationData.BoughtOffersList.Count - 1);
                    if (GlobalData.ApplicationData.BoughtOffersList.Count > 0)
                    {
                        AddLastBoughtTimestamp(false);
                    }
                    else
                    {
                        GlobalData.ApplicationData.LastOfferBoughtDT = string.Empty;
                    }
                    GlobalData.ApplicationDS.Save();
                }
            }
        }

        private void OnTimerStateChange(TimerController.TimerState newState)
        {
            switch(newState)
            {
                case TimerController.TimerState.Undefined: break;
                case TimerController.TimerState.NotRunning: break;
                // An expired timer clears the active offer, so GetActualOffer returns null until a
                // new choice is made.
                case TimerController.TimerState.Expired: ActiveOfferIndex = -1; break;
                case TimerController.TimerState.Running:
                    {
                        SetActualOfferID();
                        break;
                    }
                    default: throw new ArgumentOutOfRangeException("newState");
            }
        }

        internal void SetCardOffer(List<CardOffer> offers)
        {
            cardOffers = offers;
            // The shop is refreshed only for a non-empty list; null or empty input is stored, but
            // the shop is not refreshed.
            if (cardOffers != null && Shop != null && cardOffers.Count > 0)
            {
                Shop.UpdateOffer();
            }
        }
    }
}

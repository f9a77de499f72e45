using System;
using System.Collections.Generic;
using System.Globalization;
using DorlaVia.Saving;
using Assets.Scripts.Mobile.PlayfabUtils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data.AppData
{
    /// <summary>
    /// Saved game settings and progress. Only ControlType announces its changes; every other field
    /// changes silently.
    /// </summary>
    public class AppDataSO : ASaveObject
    {
        #region Public Properties
        public long FirstRunTicks;
        public int AppOpenCount;
        public bool SoundEnabled;
        public bool MusicEnabled;
        public bool RateAppOff;
        public bool RateAppComplete;
        public long RateAppLastShown;
        public int SpecialOfferLastShown;
        public int ServerOfferLastShown;
        public List<string> BoughtOffersList;
        /// <summary>
        /// WriteDefaults leaves these limits alone, so they keep their initializer values or
        /// whatever was loaded.
        /// </summary>
        public int MaxUsesVideoAdRemoveTimeSmall = 2;
        public int MaxUsesVideoAdRemoveTimeBig = 4;
        public int VideoAdRemoveTime;
        public int UsedVideoAdRemoveTime;
        public int UsedVideoAdDouble;
        public int UsedVideoAdCardOffer;
        public int MaxUseVideoAdCardOffer = 1;
        public bool VideoAdsOff;
        public bool FreeCardGot;
        public bool FreeRareCardGot;
        public int RareCardVideoProgress;
        public int MaxRareCardVideoProgress = 5;
        public int DailyRewardIndex;
        public int DailyRewardAllTimeIndex;
        public bool DailyRewNotifEnabled;
        public long DailyRewardOpenedTicks;
        public bool StadiumNotifEnabled;
        public bool FreeChestNotifEnabled;
        public bool ChestOpeningNotifEnabled;
        public bool FreeShopCoinsNotifEnabled;
        public bool DoubleCoins;
        public int CoinsMultiplier;
        public int MysteryCratesOpened;
        public int MysteryPuzzlesObtained;
        public int MysteryVideoLastWatch;
        public int MysteryVideoWatchCount;
        public int FreeCoinsAmount = 10;
        public string LastOfferBoughtDT;
        public string PlayerCustomID;
        public int LastChampionshipPage;
        public bool PromoCodeInserted;
        public bool FBPromoRewardClicked;
        public int ChangeNameSkippedTimes = 0;
        public string PFLoginType;
        public int TournamentBetIndex;
        public int FBReward = 100;
        public bool InstagramPromoRewardClicked;
        public int InstagramReward = 100;
        public bool infinarioFirstRun;
        /// <summary>
        /// Rewarded videos used today on the single (food) offer; the server's period data resets it.
        /// </summary>
        public int SingleOfferVideosUsed;
        /// <summary>
        /// ServerOfferLastShownTime in its saved (round-trip text) form; null or empty until first set.
        /// </summary>
        public string ServerOfferLastShownTimeSave;

        /// <summary>
        /// This is serialized under the field name. The property below routes every assignment
        /// through SetControlType.
        /// </summary>
        [SerializeField] private string _controlType;
        public string ControlType
        {
            get { return _controlType; }
            // The signal is dispatched on every assignment, even when the value is unchanged.
            set { SetControlType(value); }
        }

        private readonly Signal<string> _signalControlTypeChange = new Signal<string>();

        /// <summary>
        /// Time before which no server offer is shown again; DateTime.MinValue until first set.
        /// Kept in ServerOfferLastShownTimeSave, as the save format has no DateTime.
        /// </summary>
        public DateTime ServerOfferLastShownTime
        {
            get
            {
                return string.IsNullOrEmpty(ServerOfferLastShownTimeSave)
                    ? DateTime.MinValue
                    : DateTime.Parse(ServerOfferLastShownTimeSave, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            set { ServerOfferLastShownTimeSave = value.ToString("o", CultureInfo.InvariantCulture); }
        }

        public Signal<string> SignalOnControlTypeChange
        {
            get { return _signalControlTypeChange; }
        }
        #endregion

        #region Public Methods
        public override void WriteDefaults()
        {
            // new DateTime() is DateTime.MinValue, so this stores 0 ticks, and FirstRunDateTime
            // returns MinValue until something else sets it.
            FirstRunTicks = new DateTime().Ticks;
            AppOpenCount = 0;
            SoundEnabled = true;
            MusicEnabled = true;
            RateAppOff = false;
            RateAppComplete = false;
            RateAppLastShown = 0;
            SpecialOfferLastShown = 0;
            ServerOfferLastShown = 0;
            MysteryVideoLastWatch = 0;
            MysteryVideoWatchCount = 0;
            BoughtOffersList = new List<string>();
            // This writes the backing field directly, so restoring defaults raises no control-type
            // signal.
            _controlType = "ctrl_1";
            DailyRewardIndex = 0;
            DailyRewNotifEnabled = true;
            FreeChestNotifEnabled = true;
            ChestOpeningNotifEnabled = true;
            FreeShopCoinsNotifEnabled = true;
            StadiumNotifEnabled = true;
            DoubleCoins = false;
            CoinsMultiplier = 1;
            MysteryCratesOpened = 0;
            MysteryPuzzlesObtained = 0;
            LastChampionshipPage = 1;
            FBPromoRewardClicked = false;
            FBReward = 100;
            InstagramPromoRewardClicked = false;
            InstagramReward = 100;
            LastOfferBoughtDT = string.Empty;
            PFLoginType = PlayfabLoginType.NoLogin.ToStringID();
            infinarioFirstRun = false;
        }
        public DateTime FirstRunDateTime()
        {
            return new DateTime(FirstRunTicks);
        }
        #endregion

        #region Private Methods
        private void SetControlType(string type)
        {
            _controlType = type;
            // The field is assigned before dispatch so listeners reading ControlType see the new
            // value.
            _signalControlTypeChange.Dispatch(type);
        }
        #endregion
    }
}

using Assets.ExternalAssets.DorlaVia.CupSystem.ConsoleCommands;
using Assets.ExternalAssets.DorlaVia.CupSystem.Spider;
using Assets.ExternalAssets.DorlaVia.CupSystem.Table;
using Assets.GalaxyEngine;
using Assets.GalaxyEngine.CampaignManager;
using Assets.GalaxyEngine.CampaignManager.Presets;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Saving;
using Assets.Scripts.Data.AppData;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Hints;
using Assets.Scripts.GUI.Display;
using Assets.Scripts.Objects.Chests;
using DorlaVia.CupSystem.Group;
using System;
using UnityEngine;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// Static entry point to the saved stores. Each store is created the first time its property is
    /// read, then reused for the rest of the session.
    /// </summary>
    public class GlobalData : MonoBehaviour
    {
        public static bool DailyRewardsAutoOpened = false;

        private static JSDataStorage<CardsSO> _leveledCardsDS;
        private static JSDataStorage<CampaignGlobalSO> _campaignGlobalDS;

        private static JSDataStorage<AppDataSO> _applicationDS;
        private static JSDataStorage<StatsDataSO> _statsDS;
        private static JSDataStorage<HintsSO> _hintsDS;
        private static JSDataStorage<BuildingsDataSO> _buildingsDS;
        private static JSDataStorage<TruhlaSO> _truhlyDS;
        private static JSDataStorage<SpiderSO> _spiderDS;
        private static JSDataStorage<TableSO> _tableDS;

        public static JSDataStorage<CardsSO> LeveledCardsDS
        {
            get
            {
                if (_leveledCardsDS == null)
                {
                    _leveledCardsDS = new JSDataStorage<CardsSO>("_lcdt",
                        "karty");

                    // This runs only when the store is first created, never on later reads.
                    _leveledCardsDS.Data.InitializeAfterLoad();
                }

                return _leveledCardsDS;
            }
        }
        /// <summary>
        /// The data shortcuts go through the store properties, so the first read of one may load
        /// its store.
        /// </summary>
        public static CardsSO LeveledCardsData => LeveledCardsDS.Data;

        public static JSDataStorage<CampaignGlobalSO> CampaignGlobalDS
        {
            get
            {
                if(_campaignGlobalDS == null)
                    _campaignGlobalDS = new JSDataStorage<CampaignGlobalSO>(
                        "_cmpdt",
                        "kampan");

                return _campaignGlobalDS;
            }
        }

        public static CampaignGlobalSO CampaignGlobalData => CampaignGlobalDS.Data;

        public static JSDataStorage<AppDataSO> ApplicationDS
        {
            get
            {
                if (_applicationDS == null)
                    _applicationDS = new JSDataStorage<AppDataSO>(
                        "_adt",
                        "hra");

                return _applicationDS;
            }
        }

        public static AppDataSO ApplicationData => ApplicationDS.Data;

        public static JSDataStorage<StatsDataSO> StatsDS
        {
            get
            {
                if (_statsDS == null)
                    _statsDS = new JSDataStorage<StatsDataSO>(
                        "_comdt",
                        "hra");

                return _statsDS;
            }
        }

        public static StatsDataSO StatsData => StatsDS.Data;

        public static JSDataStorage<HintsSO> HintsDS
        {
            get
            {
                if (_hintsDS == null)
                    _hintsDS = new JSDataStorage<HintsSO>("_hints", null);

                return _hintsDS;
            }
        }

        public static HintsSO HintsData => HintsDS.Data;

        public static JSDataStorage<BuildingsDataSO> BuildingsDS
        {
            get
            {
                if (_buildingsDS == null)
                    _buildingsDS = new JSDataStorage<BuildingsDataSO>(
                        "_blddt",
                        "hra");

                return _buildingsDS;
            }
        }

        public static BuildingsDataSO BuildingsData => BuildingsDS.Data;

        public static JSDataStorage<TruhlaSO> TruhlyDS
        {
            get
            {
                if (_truhlyDS == null)
                    _truhlyDS = new JSDataStorage<TruhlaSO>(
                        "_trdt",
                        "truhla");

                return _truhlyDS;
            }
        }

        public static TruhlaSO TruhlyData => TruhlyDS.Data;

        public static JSDataStorage<SpiderSO> SpiderDS
        {
            get
            {
                if (_spiderDS == null)
                    _spiderDS = new JSDataStorage<SpiderSO>(
                        "_spdt",
                        "pavuk");

                return _spiderDS;
            }
        }

        public static SpiderSO SpiderData => SpiderDS.Data;

        public static JSDataStorage<TableSO> TableDS
        {
            get
            {
                if (_tableDS == null)
                {
                    // If building the table store throws, its save file is deleted and a fresh
                    // store is built. A failure on that second attempt is not caught and leaves
                    // the field null, so the next access tries again.
                    try
                    {
                        _tableDS = new JSDataStorage<TableSO>(
                        "_tbdt",
                        "tabulka");
                    }
                    catch (Exception) {
                        ADataStorage.DeleteSaveFile("_tbdt");

                        _tableDS = new JSDataStorage<TableSO>(
                            "_tbdt",
                            "tabulka");
                    }
                }

                return _tableDS;
            }
        }

        public static TableSO TableData => TableDS.Data;

        /// <summary>
        /// Copies only the bool properties of hints onto the loaded hint data and leaves other
        /// property types untouched. A null argument resets every flag to its default. Nothing here
        /// saves the store.
        /// </summary>
        public static void OverwriteHints(HintsSO hints)
        {
            if (hints == null)
            {
                hints = new HintsSO();
                hints.WriteDefaults();
            }

            Type type = hints.GetType();
            foreach (var prop in type.GetProperties())
            {
                if (prop.PropertyType != typeof(bool))
                    continue;

                // Each bool property needs a public getter and setter, or the reflection calls
                // throw.
                bool propVal = (bool)prop.GetValue(hints, null);
                prop.SetValue(HintsDS.Data, propVal, null);
            }
        }

        private static AppDataLoaded _applicationDataLoaded;

        public static AppDataLoaded ApplicationDataLoaded
        {
            get
            {
                // This is created on first access and kept only in memory, with no save file
                // behind it.
                if (_applicationDataLoaded == null)
                    _applicationDataLoaded = new AppDataLoaded();

                return _applicationDataLoaded;
            }
        }
    }
}

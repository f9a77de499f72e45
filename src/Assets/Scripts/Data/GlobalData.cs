/*
 * Gives the game one static access point for saved and in-memory data. Each saved section is a
 * JSDataStorage built on first access with its own constructor arguments. A matching Data property
 * forwards to that storage's Data, so a read such as GlobalData.StatsData builds the storage when
 * needed. Saving is done by calling Save on the storage, as GameInitialization does. Cards,
 * chests, temporary and loaded app data and clan definitions are plain objects, also built on
 * first access. OverwriteHints copies tutorial flags from another HintsSO into the stored one.
 */
using System;
using System.Reflection;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data.AppData;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Hints;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class GlobalData : MonoBehaviour
    {
        /// <summary>
        /// Each static backing field stays null until its property is first read, and nothing here
        /// resets it.
        /// </summary>
        private static CardsSO _leveledCardsData;
        private static DorlaVia.Saving.JSDataStorage<CampaignGlobalSO> _campaignGlobalDS;
        private static DorlaVia.Saving.JSDataStorage<AppDataSO> _applicationDS;
        private static DorlaVia.Saving.JSDataStorage<StatsDataSO> _statsDS;
        private static DorlaVia.Saving.JSDataStorage<HintsSO> _hintsDS;
        private static TruhlaSO _truhlyData;
        private static AppDataTemp _applicationDataTemporary;
        private static AppDataLoaded _applicationDataLoaded;

        private static ClanDefinitionAndData _clanDefinitions;
        private static DorlaVia.Saving.JSDataStorage<GroupFileSO> _clanFilesDS;

        public static CardsSO LeveledCardsData
        {
            get
            {
                if (_leveledCardsData == null)
                {
                    _leveledCardsData = new CardsSO();
                }
                return _leveledCardsData;
            }
        }

        public static DorlaVia.Saving.JSDataStorage<CampaignGlobalSO> CampaignGlobalDS
        {
            get
            {
                if (_campaignGlobalDS == null)
                {
                    _campaignGlobalDS = new DorlaVia.Saving.JSDataStorage<CampaignGlobalSO>("_cmpdt", "kampan", false);
                }

                return _campaignGlobalDS;
            }
        }

        /// <summary>
        /// This is a shortcut, and reading it forces the storage to be created.
        /// </summary>
        public static CampaignGlobalSO CampaignGlobalData
        {
            get { return CampaignGlobalDS.Data; }
        }

        public static DorlaVia.Saving.JSDataStorage<AppDataSO> ApplicationDS
        {
            get
            {
                if (_applicationDS == null)
                {
                    _applicationDS = new DorlaVia.Saving.JSDataStorage<AppDataSO>("_adt", "hra", false);
                }

                return _applicationDS;
            }
        }

        public static AppDataSO ApplicationData
        {
            get { return ApplicationDS.Data; }
        }

        public static DorlaVia.Saving.JSDataStorage<StatsDataSO> StatsDS
        {
            get
            {
                if (_statsDS == null)
                {
                    _statsDS = new DorlaVia.Saving.JSDataStorage<StatsDataSO>("_comdt", "hra", false);
                }

                return _statsDS;
            }
        }

        public static StatsDataSO StatsData
        {
            get { return StatsDS.Data; }
        }

        public static DorlaVia.Saving.JSDataStorage<HintsSO> HintsDS
        {
            get
            {
                if (_hintsDS == null)
                {
                    // Unlike the other storages, this one passes null as its second argument.
                    _hintsDS = new DorlaVia.Saving.JSDataStorage<HintsSO>("_hints", null, false);
                }
                return _hintsDS;
            }
        }

        public static HintsSO HintsData
        {
            get { return HintsDS.Data; }
        }

        public static TruhlaSO TruhlyData
        {
            get
            {
                if (_truhlyData == null)
                {
                    _truhlyData = new TruhlaSO();
                }
                return _truhlyData;
            }
        }

        /// <summary>
        /// Copies every public bool property of hints into HintsDS.Data through reflection,
        /// skipping non-bool properties. A null argument is replaced by a fresh object with
        /// defaults written, so all those flags end up false.
        /// </summary>
        public static void OverwriteHints(HintsSO hints)
        {
            if (hints == null)
            {
                hints = new HintsSO();
                hints.WriteDefaults();
            }

            Type myType = hints.GetType();
            PropertyInfo[] myPropertyInfo = myType.GetProperties();

            foreach (PropertyInfo prop in myPropertyInfo)
            {
                if (prop.PropertyType != typeof(bool))
                    continue;

                // Each write goes through the property's setter. CardUpgradeBought,
                // BriefcaseUnlocked and NewPlayerInCollection therefore dispatch their signals
                // when the value changes, and SoftCheckAllTutorialsPlayed takes no effect because
                // its setter is empty.
                bool value = (bool)prop.GetValue(hints, null);
                // Values go into the existing Data object rather than replacing it, so references
                // held elsewhere still see the current flags.
                prop.SetValue(HintsDS.Data, value, null);
            }
        }


        /// <summary>
        /// This object is not backed by storage, so its contents last only as long as the process.
        /// </summary>
        public static AppDataTemp ApplicationDataTemporary
        {
            get
            {
                if (_applicationDataTemporary == null)
                {
                    _applicationDataTemporary = new AppDataTemp();
                }
                return _applicationDataTemporary;
            }
        }

        public static AppDataLoaded ApplicationDataLoaded
        {
            get
            {
                if (_applicationDataLoaded == null)
                {
                    _applicationDataLoaded = new AppDataLoaded();
                }
                return _applicationDataLoaded;
            }
        }

        /// <summary>
        /// This is a plain static field that is not saved, so it is false at every app start.
        /// </summary>
        public static bool DailyRewardsAutoOpened = false;

        public static ClanDefinitionAndData ClanDefinition
        {
            get
            {
                if (_clanDefinitions == null)
                {
                    _clanDefinitions = new ClanDefinitionAndData();
                }

                return _clanDefinitions;
            }
            // The setter keeps the same instance and passes the new value to its CopyFrom, so any
            // reference handed out earlier by the getter stays the one in use.
            set
            {
                if (_clanDefinitions == null)
                {
                    _clanDefinitions = new ClanDefinitionAndData();
                }
                _clanDefinitions.CopyFrom(value);
            }
        }

        public static DorlaVia.Saving.JSDataStorage<GroupFileSO> ClanFilesDS
        {
            get
            {
                if (_clanFilesDS == null)
                {
                    _clanFilesDS = new DorlaVia.Saving.JSDataStorage<GroupFileSO>("_cff", "clan", false);
                }

                return _clanFilesDS;
            }
        }

        public static GroupFileSO ClanFilesData
        {
            get { return ClanFilesDS.Data; }
        }
    }
}

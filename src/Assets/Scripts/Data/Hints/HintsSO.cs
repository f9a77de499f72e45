/*
 * Holds the player's tutorial and hint progress as a saved object. It keeps an auto-property for
 * each tutorial step, plus three serialized flags whose setters raise signals when their value
 * changes. WriteDefaults resets everything to false, and SetAllTutorialsPlayed marks the steps
 * done and tells PlayFab the tutorial was skipped. TutorialCompleted sets flags by property name
 * through reflection and then reports those names to PlayFab. GlobalData.OverwriteHints also
 * reaches these flags by reflection, so property names and types matter outside this class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data.Hints
{
    //! Stores data about what hints did player go through.
    [Serializable]
    public class HintsSO : DorlaVia.Saving.ASaveObject
    {
        #region Attributes

        /// <summary>
        /// These signals are not serialized, so after loading they start null and are built on the
        /// first read of their properties.
        /// </summary>
        [NonSerialized]
        Signal _onHintDissapearSignal;

        [NonSerialized]
        Signal<bool> _onNewPlayerSignal;

        [SerializeField]
        bool _cardUpgradeBought;

        [SerializeField]
        bool _briefcaseUnlocked;

        [SerializeField]
        bool _newPlayerInCollection;
        #endregion

        #region Properties

        // General tutorial completed flag.
        public bool AllTutorialsPlayed { get; private set; }

        /// <summary>
        /// This value is derived, not stored: it is true once MatchesWonMultiplayer exceeds 3, for
        /// example at 4 wins. The empty setter lets reflection-based copying write to it without
        /// effect.
        /// </summary>
        public bool SoftCheckAllTutorialsPlayed
        {
            get
            {
                return GlobalData.StatsData.MatchesWonMultiplayer > 3;
            }
            set
            {
            }
        }

        /// <summary>
        /// Property names double as the keys passed to TutorialCompleted, so renaming one breaks
        /// any caller that passes the old string.
        /// </summary>
        public bool Tutorial14Played { get; set; }
        public bool GameTutorial1Played { get; set; }
        public bool GameTutorial2Played { get; set; }

        public bool ChestTutorial1Played { get; set; }
        public bool ChestTutorial2Played { get; set; }
        public bool ChestTutorial3Played { get; set; }
        public bool AlbumTutorial1Played { get; set; }
        public bool AlbumTutorial2Played { get; set; }
        public bool AlbumTutorial3Played { get; set; }
        public bool AlbumTutorial4Played { get; set; }
        public bool AlbumTutorial5Played { get; set; }
        public bool AlbumTutorial1Running { get; set; }

        public bool ClanTutoria1Played { get; set; }    
        #endregion

        #region Properties

        /// <summary>
        /// The setter routes through SetCardUpgradeBought so listeners hear the change, and the two
        /// properties below do the same with their own Set methods.
        /// </summary>
        public bool CardUpgradeBought
        {
            get { return _cardUpgradeBought; }
            set { SetCardUpgradeBought(value); }
        }

        public bool BriefcaseUnlocked
        {
            get { return _briefcaseUnlocked; }
            set { SetBriefcaseUnlocked(value);}
        }

        public bool NewPlayerInCollection
        {
            get { return _newPlayerInCollection; }
            set { SetNewPlayerInCollection(value); }
        }

        /// <summary>
        /// The signal is built on first read. The Set methods check the field rather than this
        /// property, so a change made before anyone reads it dispatches nothing.
        /// </summary>
        public Signal OnHintDissapearSignal
        {
            get
            {
                if (_onHintDissapearSignal == null)
                {
                    _onHintDissapearSignal = new Signal();
                }
                return _onHintDissapearSignal;
            }
        }

        public Signal<bool> OnNewPlayerSignal
        {
            get
            {
                if (_onNewPlayerSignal == null)
                {
                    _onNewPlayerSignal = new Signal<bool>();
                }
                return _onNewPlayerSignal;
            }
        }

        #endregion


        #region ASaveObject View Method implementations
        /// <summary>
        /// Writes respective default values to all flags.
        /// </summary>
        public override void WriteDefaults()
        {
            // This chained assignment sets every listed flag to false in one statement.
            AllTutorialsPlayed              =
            GameTutorial1Played =
            GameTutorial2Played =
            Tutorial14Played =

            ChestTutorial1Played =
            ChestTutorial2Played =
            ChestTutorial3Played =

            AlbumTutorial1Played =
            AlbumTutorial2Played =
            AlbumTutorial3Played =
            AlbumTutorial4Played =
            AlbumTutorial5Played =
            AlbumTutorial1Running =

            ClanTutoria1Played =
            false;

            // Because these go through the Set methods, a signal fires only for a flag that was
            // true before.
            SetCardUpgradeBought(false);
            SetBriefcaseUnlocked(false);
            SetNewPlayerInCollection(false);
        }

        public void SetAllTutorialsPlayed()
        {
            AllTutorialsPlayed              = true;
            Tutorial14Played                = true;
            GameTutorial1Played             = true;

            ChestTutorial1Played            = true;
            ChestTutorial2Played            = true;
            ChestTutorial3Played            = true;

            AlbumTutorial1Played            = true;
            AlbumTutorial2Played            = true;
            AlbumTutorial3Played            = true;
            AlbumTutorial4Played            = true;
            AlbumTutorial5Played            = true;
            AlbumTutorial1Running           = true;

            // The skip is reported to PlayFab only after all flags are set.
            PlayfabManager.Instance.TutorialSkipped();
        }

        public void SetCardUpgradeBought(bool value)
        {
            // An equal value returns early, so repeated sets never dispatch again.
            if (_cardUpgradeBought != value)
            {
                _cardUpgradeBought = value;
                if (_onHintDissapearSignal != null)
                {
                    _onHintDissapearSignal.Dispatch();
                }
            }
        }

        public void SetBriefcaseUnlocked(bool value)
        {
            if (_briefcaseUnlocked != value)
            {
                _briefcaseUnlocked = value;
                if (_onHintDissapearSignal != null)
                {
                    _onHintDissapearSignal.Dispatch();
                }
            }
        }

        public void SetNewPlayerInCollection(bool value)
        {
            if (_newPlayerInCollection != value)
            {
                _newPlayerInCollection = value;
                if (_onNewPlayerSignal != null)
                {
                    // Unlike the other two setters, this one passes the new value to its
                    // listeners.
                    _onNewPlayerSignal.Dispatch(value);
                }
            }
        }

        /// <summary>
        /// Each name must match a public property exactly; for example, "AlbumTutorial4Played" sets
        /// that flag to true.
        /// </summary>
        public void TutorialCompleted(List<string> tutorialName)
        {
            Type myType = this.GetType();

            foreach (var tutorial in tutorialName)
            {
                PropertyInfo propertyInfo = myType.GetProperty(tutorial);
                if(propertyInfo == null)
                {
                    Debug.LogErrorFormat("Tutorial flag '{0}' not found", tutorial);
                    // An unknown name stops the loop. Names earlier in the list stay set, later
                    // ones are skipped, and PlayFab is told about none of them.
                    return;
                }

                propertyInfo.SetValue(this, true, null);
            }

            PlayfabManager.Instance.TutorialCompleted(tutorialName);
        }
        #endregion
    }
}

/*
 * Shows a finished tournament's result: its rank, a diamond reward and visuals that match the
 * tournament type. PrepareToOpenWindow casts the context to a tournament history entry and picks
 * one of three inspector-set TournamentData records by type. That record supplies the localized
 * title term, the sprite for every token image and the color for every ribbon image. The continue
 * button plays the click sound and closes the window; its listener lives only while the window is
 * enabled.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.I2Utils;
using Assets.Scripts.Windows.Extensions;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class TournamentResultWindow : PuppetBaseWindowController
    {
        /// <summary>
        /// Serializable so each tournament type's term, token sprite and ribbon color can be set in
        /// the inspector.
        /// </summary>
        [Serializable]
        private class TournamentData
        {
            public I2TermSelector Term;
            public Sprite TokenIcon;
            public Color Color;
        }

        [Header("Setup")]
        public Button ContinueButton;
        public Text PositionText;
        public CurrencyDisplay RewardDisplay;
        public I2.Loc.Localize TournamentText;
        public Image[] Tokens;
        public Image[] Ribbons;

        [Header("Tournaments")]
        [SerializeField] private TournamentData DailyTournament = new TournamentData();
        [SerializeField] private TournamentData WeeklyTournament = new TournamentData();
        [SerializeField] private TournamentData MonthlyTournament = new TournamentData();

        protected override internal void PrepareToOpenWindow(object context)
        {
            // With a null context nothing is updated, and the window shows whatever it showed
            // before.
            if (context != null)
            {
                PlayfabManager.TournamentHistory data = (PlayfabManager.TournamentHistory)context;
                TournamentData tournament = null;
                switch (data.type)
                {
                    case PlayfabManager.TournamentHistory.TournamentType.daily:
                        tournament = DailyTournament;
                        break;
                    case PlayfabManager.TournamentHistory.TournamentType.weekly:
                        tournament = WeeklyTournament;
                        break;
                    case PlayfabManager.TournamentHistory.TournamentType.monthly:
                        tournament = MonthlyTournament;
                        break;
                    // An unknown type is logged and falls back to the daily visuals, so the code
                    // below always has a record.
                    default:
                        Debug.LogError("Invalid tournament type!");
                        tournament = DailyTournament;
                        break;
                }

                if(TournamentText != null)
                {
                    // Copies only the term string out of the selector into the localized text.
                    TournamentText.Term = tournament.Term.Term;
                }

                if(Tokens != null)
                {
                    // Every token image gets the same sprite for the chosen type.
                    foreach(Image image in Tokens)
                    {
                        image.sprite = tournament.TokenIcon;
                    }
                }

                if(Ribbons != null)
                {
                    foreach(Image image in Ribbons)
                    {
                        image.color = tournament.Color;
                    }
                }

                if(RewardDisplay != null)
                {
                    // The reward is always shown as diamonds with the entry's reward value.
                    RewardDisplay.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, data.reward));
                }

                if(PositionText != null)
                {
                    // A rank of 3 shows as "#3".
                    PositionText.text = "#" + data.rank;
                }
            }
        }

        private void OnEnable()
        {
            if(ContinueButton != null)
            {
                ContinueButton.onClick.AddListener(OnContinueClick);
            }
        }

        private void OnDisable()
        {
            if (ContinueButton != null)
            {
                ContinueButton.onClick.RemoveListener(OnContinueClick);
            }
        }

        private void OnContinueClick()
        {
            // The click sound plays before CloseWindow.
            SoundManager.PlaySFX(Data.SoundModel.Instance.ButtonClick);

            CloseWindow();
        }
    }
}

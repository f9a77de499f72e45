/*
 * Shows a hint to return to the campaign when the player has energy to spend and is on another
 * screen. The hint is reevaluated when the screen changes, when a window closes and when energy
 * changes, and it is not evaluated before the first of these events.
 */
using Assets.Scripts.Core.Dough;
using DorlaVia.View.Window;
using UnityEngine;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Graphic.Navigation
{
    public class CampaignReminderHint : MonoBehaviour
    {
        public GameObject Hint;
        public int MinEnergyToShowHint = 50;

        private void Start()
        {
            // Subscriptions begin in Start and end only in OnDestroy, so the hint keeps updating
            // while its object is inactive.
            ScreenMgr.OnScreenChangedSignal.AddListener(OnScreenChanged);
            WindowMgr.OnWindowEventSignal.AddListener(OnWindowChanged);
            Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChanged);
        }

        private void OnDestroy()
        {
            if (ScreenMgr != null)
            {
                ScreenMgr.OnScreenChangedSignal.RemoveListener(OnScreenChanged);
            }
            if (WindowMgr)
            {
                WindowMgr.OnWindowEventSignal.RemoveListener(OnWindowChanged);
            }
            if (Currency.Instance)
            {
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChanged);
            }
        }

        private void OnWindowChanged(WindowEventType type, WindowDetail detail)
        {
            // Only closing windows trigger a refresh; opening ones are ignored.
            if (type == WindowEventType.Closing)
            {
                UpdateHint();
            }
        }

        private void OnScreenChanged(string screenID)
        {
            UpdateHint();
        }

        private void OnCurrencyChanged(CurrencyID currencyID, long amount, long diff, Vector3 pos)
        {
            if (currencyID == CurrencyID.Energy)
            {
                UpdateHint();
            }
        }

        private void UpdateHint()
        {
            int energy = (int)Currency.Instance.GetCurrency(CurrencyID.Energy);
            // Shown only with at least four multiplayer wins, energy at or above
            // MinEnergyToShowHint and a current screen other than "Campaign". With the default of
            // 50, energy 60 shows it and 49 hides it. Energy is cast from long to int before the
            // comparison.
            Hint.SetActive(Assets.Scripts.Data.GlobalData.StatsData.MatchesWonMultiplayer >= 4 && energy >= MinEnergyToShowHint && ScreenMgr.CurrentScreenID != "Campaign");
        }
    }
}

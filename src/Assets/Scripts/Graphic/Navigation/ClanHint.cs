/*
 * Drives two clan badges in navigation. NewHint shows until the clan tutorial has been played,
 * once the player's level reaches the clan unlock level. Hint shows a count of pending clan items:
 * one for unclaimed donations and one for a new message. Both are recomputed on screen changes,
 * closing windows and loaded donations, and both are hidden on the "Clans" screen.
 */
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using DorlaVia.Utils;
using DorlaVia.Server.Playfab;
using Assets.Scripts.Playfab;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Graphic.Navigation
{
    public class ClanHint : MonoBehaviour
    {
        public GameObject NewHint;
        public GameObject Hint;
        public TextMeshProUGUI Number;
        private int _count;

        private void Start()
        {
            ScreenMgr.OnScreenChangedSignal.AddListener(OnScreenChanged);
            WindowMgr.OnWindowEventSignal.AddListener(OnWindowChanged);
            ClanPlayFab.Instance.OnLoadedDonation.AddListener(UpdateHint);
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
            if (Singleton<PlayfabManager>.Instance)
            {
                ClanPlayFab.Instance.OnLoadedDonation.RemoveListener(UpdateHint);
            }
        }

        private void OnWindowChanged(WindowEventType type, WindowDetail detail)
        {
            if (type == WindowEventType.Closing)
            {
                UpdateHint();
            }
        }

        private void OnScreenChanged(string screenID)
        {
            UpdateHint();
        }

        private void UpdateHint()
        {
            // A player level equal to ClanUnlockLevel passes, since only a higher unlock level
            // blocks the hint.
            bool showNewHint = !Assets.Scripts.Data.GlobalData.HintsData.ClanTutoria1Played && ScreenMgr.CurrentScreenID != "Clans" && !(Assets.Scripts.Data.GlobalData.ClanDefinition.ClanUnlockLevel > Singleton<PlayfabManager>.Instance.Player.Level);
            NewHint.SetActive(showNewHint);

            // Without a clan, Hint stays hidden and nothing is counted.
            bool showHint = ClanPlayFab.Instance.Clan != null && ScreenMgr.CurrentScreenID != "Clans";
            _count = 0;
            if (showHint)
            {
                // Donations count when more were donated than claimed, for example 5 donated and 3
                // claimed.
                bool donations = ClanPlayFab.Instance.Clan.LocalDonation != null && ClanPlayFab.Instance.Clan.LocalDonation.Donated > ClanPlayFab.Instance.Clan.LocalDonation.Claimed;
                if (donations)
                {
                    _count++;
                }
                bool messages = ClanPlayFab.Instance.NewClanMessage;
                if (messages)
                {
                    _count++;
                }

                // Hint therefore shows only when the count is 1 or 2, and the number text is left
                // unchanged while it is hidden.
                showHint = messages || donations;
            }
            Hint.SetActive(showHint);
            if (showHint && Number)
            {
                Number.SetText(_count.ToString());
            }
        }
    }
}

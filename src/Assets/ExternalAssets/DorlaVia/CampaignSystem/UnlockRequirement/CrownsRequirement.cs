/*
 * Met when the player holds at least CrownsToUnlock crowns (the server's league points). Every
 * crowns change is announced through OnReqChangedEvent, met or not.
 */
using System;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    [Serializable]
    public class CrownsRequirement : AUnlockRequirement
    {
        [UnityEngine.SerializeField]
        private int _crownsToUnlock;

        [NonSerialized]
        private bool _linked;

        /// <summary>
        /// Raised on every crowns change and on every change of the threshold.
        /// </summary>
        public event Action OnReqChangedEvent;

        /// <summary>
        /// Changing the threshold of a linked requirement counts again at once.
        /// </summary>
        public int CrownsToUnlock
        {
            get { return _crownsToUnlock; }
            set
            {
                _crownsToUnlock = value;
                if (_linked)
                    OnCrownsChanged(0);
            }
        }

        protected override int TargetCount
        {
            get { return _crownsToUnlock; }
        }

        protected override Action Link(ACampaignsManager aCampaignsManager)
        {
            var playfab = Singleton<PlayfabManager>.Instance;
            if (playfab == null)
                return null;

            _linked = true;
            playfab.SignalOnCrownsChanged.AddListener(OnCrownsChanged);
            return () =>
            {
                _linked = false;
                playfab.SignalOnCrownsChanged.RemoveListener(OnCrownsChanged);
            };
        }

        protected override int ReadCount()
        {
            var playfab = Singleton<PlayfabManager>.Instance;
            return playfab != null ? playfab.Crowns : 0;
        }

        protected override void OnProgressChanged()
        {
            base.OnProgressChanged();
            if (OnReqChangedEvent != null)
                OnReqChangedEvent();
        }

        private void OnCrownsChanged(int crowns)
        {
            Recount(true);
        }
    }
}

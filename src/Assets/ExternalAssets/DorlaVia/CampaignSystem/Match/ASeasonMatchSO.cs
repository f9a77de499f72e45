/*
 * Stores one match's saved state (ID, unlocked flag and star total) and raises a change event when
 * the flag or the stars actually change, or on Reset.
 */
using System;
using UnityEngine;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Match
{
    /// <summary>
    /// This is SO for Level within the Season
    /// </summary>
    [Serializable]
    public class ASeasonMatchSO : ISeasonMatchSO
    {
        [SerializeField]
        private string _id;

        [SerializeField]
        private bool _unlocked;

        [SerializeField]
        private int _stars;

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public bool Unlocked
        {
            get { return _unlocked; }
            set { SetUnlocked(value); }
        }

        public int Stars
        {
            get { return _stars; }
            set { SetStars(value); }
        }

        #region Signals
        private event Action<CampMatchSOChangeType> ChangeEvent;
        /// <summary>
        /// A property over the event's delegate, so += through it reads the delegate, combines it
        /// and writes it back.
        /// </summary>
        public Action<CampMatchSOChangeType> OnChangeEvent
        {
            get { return ChangeEvent; }
            set { ChangeEvent = value; }
        }
        #endregion

        #region Setting
        public virtual void WriteDefaults()
        {
        }

        private void SetUnlocked(bool unlocked)
        {
            // Equal values are ignored, so listeners never see a change that did not happen.
            if (_unlocked != unlocked)
            {
                _unlocked = unlocked;
                if (ChangeEvent != null)
                    ChangeEvent(CampMatchSOChangeType.Unlock);
            }
        }

        private void SetStars(int stars)
        {
            if (_stars != stars)
            {
                _stars = stars;
                if (ChangeEvent != null)
                    ChangeEvent(CampMatchSOChangeType.Stars);
            }
        }

        /// <summary>
        /// Writes both fields directly, bypassing the equality checks, and always raises one Reset
        /// event instead of separate Unlock and Stars events.
        /// </summary>
        internal void Reset(bool unlocked, int stars)
        {
            _unlocked = unlocked;
            _stars = stars;
            if (ChangeEvent != null)
                ChangeEvent(CampMatchSOChangeType.Reset);
        }

        #endregion

    }
}

/*
 * Base of the conditions that unlock a campaign object. A requirement is linked to the object it
 * follows (a match, a season, the manager or the player's crowns), counts that object's progress
 * and is unlocked once the count reaches its target. Unlocked and progress changes are announced
 * through events; a requirement that is not Enabled still counts, and its owner ignores it.
 */
using System;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    [Serializable]
    public abstract class AUnlockRequirement
    {
        public bool Enabled;

        [NonSerialized]
        private bool _unlocked;

        [NonSerialized]
        private int _currentCount;

        [NonSerialized]
        private Action _unlink;

        /// <summary>
        /// Raised when Unlocked turns on or off, and once while linking when it is already on.
        /// </summary>
        public event Action OnUnlockEvent;

        /// <summary>
        /// Raised when the followed count changes.
        /// </summary>
        public event Action OnProgressEvent;

        public bool Unlocked
        {
            get { return _unlocked; }
        }

        /// <summary>
        /// The count the requirement follows (stars, crowns, ...), as last read from its source.
        /// </summary>
        protected int CurrentCount
        {
            get { return _currentCount; }
        }

        /// <summary>
        /// The count at which the requirement is met.
        /// </summary>
        protected abstract int TargetCount { get; }

        /// <summary>
        /// Share of the target reached, from 0 to 1; a target of 0 or less counts as reached.
        /// </summary>
        public float Progress
        {
            get
            {
                if (TargetCount <= 0)
                    return 1f;
                return Mathf.Clamp01((float)_currentCount / TargetCount);
            }
        }

        /// <summary>
        /// Follows the requirement's source through the manager. Linking again first drops the
        /// previous link; the state is counted at once.
        /// </summary>
        public void LinkToSourceObject(ACampaignsManager aCampaignsManager)
        {
            Unlink();
            _unlink = Link(aCampaignsManager);
            Recount(true);
        }

        /// <summary>
        /// Stops following the source; the last state stays.
        /// </summary>
        public void Unlink()
        {
            if (_unlink != null)
            {
                _unlink();
                _unlink = null;
            }
        }

        /// <summary>
        /// Subscribes to the source and returns what undoes the subscription (or null).
        /// </summary>
        protected abstract Action Link(ACampaignsManager aCampaignsManager);

        /// <summary>
        /// Reads the count from the source.
        /// </summary>
        protected abstract int ReadCount();

        /// <summary>
        /// Reads the count again and raises the events for what changed. While linking, an already
        /// met requirement raises its unlock event too.
        /// </summary>
        protected void Recount(bool linking = false)
        {
            int count = ReadCount();
            bool unlocked = count >= TargetCount;
            bool progressChanged = count != _currentCount;
            bool unlockChanged = unlocked != _unlocked;
            _currentCount = count;
            _unlocked = unlocked;

            if (progressChanged || linking)
            {
                OnProgressChanged();
            }
            if (unlockChanged || (linking && unlocked))
            {
                if (OnUnlockEvent != null)
                    OnUnlockEvent();
            }
        }

        protected virtual void OnProgressChanged()
        {
            if (OnProgressEvent != null)
                OnProgressEvent();
        }
    }
}

/*
 * Shared base for a deck of album slots. A subclass fills _cardSlots, and each bulk method
 * (refresh, lock update, enable or disable change mode) forwards the same call to every non-null
 * slot. Showing the view re-initialises all slots. ChangeTeamCard takes every slot out of change
 * mode, checks the slot index, gives the new card ID to that slot and plays the upgrade sound.
 * Subclasses supply the lookups by card ID.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.LeveledCards;
using DorlaVia.View.Behaviour;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Screens.AlbumScreen
{
    /// <summary>
    /// Core editing behaviour for deck objects based on type.
    /// Supports the selection of cards to fill the team and visual upgrade those interacted selections.
    /// </summary>
    /// <typeparam name="T1">The type of card ID.</typeparam>
    public abstract class CardsDeckController<T1, T2> : AViewBehaviour where T2 : ICardController<T1>
    {
        #region Inspector fields
        /// <summary>
        /// Not assigned here; a subclass must fill it before any method below runs, since every
        /// loop dereferences it.
        /// </summary>
        protected AlbumSlot<T1, T2>[] _cardSlots;
        #endregion

        public Signal<T1> SignalOnTeamChanged
        {
            get
            {
                return _signalOnTeamChanged;
            }
        }

        protected readonly Signal<T1> _signalOnTeamChanged = new Signal<T1>();

        protected CardsDeckController()
        {

        }

        protected internal override void OnShowView(DorlaVia.View.Behaviour.BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);

            UpdateSlots();
        }

        public void UpdateSlots()
        {
            foreach (var s in _cardSlots)
            {
                if (s != null)
                {
                    s.InitializeSlot();
                }
            }
        }

        public void OnPlayerLevelChange(int level)
        {
            foreach (var s in _cardSlots)
            {
                if (s != null)
                {
                    s.UpdateLockedSlot(level);
                }
            }
        }

        public void EnableForChange()
        {
            foreach (var s in _cardSlots)
            {
                if (s != null)
                {
                    s.EnableForChange();
                }
            }
        }

        public void DisableForChange()
        {
            foreach (var s in _cardSlots)
            {
                if (s != null)
                {
                    s.DisableForChange();
                }
            }
        }

        public void ChangeTeamCard(AlbumSlot<T1, T2>.SlotName slot, T1 newID)
        {
            // Runs before the range check, so even a call with an invalid slot takes every slot
            // out of change mode before the exception is thrown.
            DisableForChange();
            // SlotName values start at zero, so Slot3 maps to index 2; with six slots the valid
            // range is 0 to 5.
            int slotInt = (int)slot;
            if (slotInt < 0 || slotInt >= _cardSlots.Length)
            {
                throw new ArgumentOutOfRangeException("slot");
            }

            _cardSlots[slotInt].SetNewCard(newID);

            SoundManager.PlaySFX(SoundModel.Instance.UpgradeBought);
        }

        public T2 GetCardFromTeam(int index)
        {
            if (_cardSlots[index] != null)
            {
                return _cardSlots[index].AttachedCard;
            }
            else
            {
                // A null slot entry yields the default of T2 rather than an exception; the index
                // itself is not range-checked.
                return default(T2);
            }
        }

        public abstract AlbumSlot<T1, T2> GetSlotByID(T1 ID);
        public abstract T2 GetCardFromTeam(T1 cardID);
        public abstract void UpdateSlot(T1 updatedCard);
    }
}

using Assets.Scripts.Graphic.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Screens.AlbumScreen
{
    /// <summary>
    /// Core behaviour for album slot objects based on type.
    /// Supports the selection of cards to fill the team and visual upgrade those interacted selections.
    /// </summary>
    /// <typeparam name="TID">The type of card ID.</typeparam>
    public abstract class AlbumSlot<TID, TCtrl> : MonoBehaviour where TCtrl : ICardController<TID>
    {
        public enum SlotName
        {
            /// <summary>
            /// Values 0 to 5 double as indexes into the deck controller's slot array, so order and
            /// count must match the inspector array.
            /// </summary>
            Slot1 = 0,
            Slot2,
            Slot3,
            Slot4,
            Slot5,
            Slot6
        }

        #region Inspector fields

        //needed for showing/settings _locked states: track player level
        public GameObject LockedStateGO;
        public GameObject UnlockableStateGO;

        public SlotName Position;
        public TCtrl AttachedCard;
        #endregion

        protected abstract void SetCard(TID positionID);

        public abstract void InitializeSlot();
        public abstract void SetNewCard(TID newID);

        public abstract void EnableForChange();
        public abstract void DisableForChange();

        public abstract void UpdateLockedSlot(int level);

        protected bool _locked;

        /// <summary>
        /// A slot counts as empty when its card ID equals the default of TID, so the default value
        /// must never be a real card ID.
        /// </summary>
        public bool Occupied
        {
            get
            {
                // Throws if AttachedCard is an unassigned reference type; the slot needs a card
                // controller wired in.
                var cardId = AttachedCard.LinkedCardID;
                return !cardId.Equals(default(TID));
            }
        }
    }
}

/*
 * Fills three lab slot displays in order as cards are added and counts the filled slots in
 * NumOfItemsInSlots. Each add copies the added card's current ID onto the next slot display and
 * shows its avatar. ClearSlots restores the backgrounds, hides the avatars and resets the count,
 * so the next add starts at Slot1 again.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards
{
    public class LabSlotsController : MonoBehaviour
    {
        public int NumOfItemsInSlots { get; private set; } = 0;

        /// <summary>
        /// True once the count reaches MaxNumOfSlots, which is 3 by default.
        /// </summary>
        public bool IsFull => NumOfItemsInSlots >= MaxNumOfSlots;

        public LabCardDisplay Slot1;
        public LabCardDisplay Slot2;
        public LabCardDisplay Slot3;

        public int MaxNumOfSlots = 3;

        private void Start()
        {
            NumOfItemsInSlots = 0;
        }

        /// <summary>
        /// The current count picks the slot: 0 fills Slot1, 1 fills Slot2 and 2 fills Slot3. At 3
        /// or more no case matches, so the card is ignored and the count stays the same.
        /// </summary>
        public void AddCardToSlot(LabCardDisplay card)
        {
            switch (NumOfItemsInSlots)
            {
                case 0:
                    ActivateSlot(Slot1, card);

                    break;
                case 1:
                    ActivateSlot(Slot2, card);

                    break;
                case 2:
                    ActivateSlot(Slot3, card);

                    break;
            }
        }

        public void ClearSlots()
        {
            ClearSlot(Slot1);
            ClearSlot(Slot2);
            ClearSlot(Slot3);

            NumOfItemsInSlots = 0;
        }

        public int GetStarInSlots()
        {
            return -1;
        }

        public List<CharacterCardID> GetSlotsIds()
        {
            return new List<CharacterCardID>()
            {
                GetSlotCardID(Slot1),
                GetSlotCardID(Slot2),
                GetSlotCardID(Slot3)
            };
        }

        /// <summary>
        /// The count grows only here, after the slot is shown, so it equals the number of slots
        /// activated since the last clear.
        /// </summary>
        private void ActivateSlot(LabCardDisplay slot, LabCardDisplay card)
        {
            slot.SetToActive();
            slot.DisplayCard(card.GetCurrentCardId());
            slot.ShowPlayerAvatar();
            NumOfItemsInSlots++;
        }

        /// <summary>
        /// Resets only the visuals; ClearSlots resets the count.
        /// </summary>
        private void ClearSlot(LabCardDisplay slot)
        {
            slot.SetToRegularBg();
            slot.HidePlayerAvatar();
        }

        private CharacterCardID GetSlotCardID(LabCardDisplay slot)
        {
            return CharacterCardID.Undefined;
        }
    }
}

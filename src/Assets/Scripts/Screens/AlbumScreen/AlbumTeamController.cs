/*
 * Puts the album team's eight slots, four main and four alternate, into or out of card-swap mode,
 * and swaps a card into one slot chosen by its position index. While in swap mode, a tapped slot
 * raises SignalOnTeamChanged with its position and current card. ChangeTeamCard then takes every
 * slot out of swap mode, records the slot's old card, writes the new one, and moves the global
 * selection to the new card if the old one held it. Each slot must be an AlbumTeamSlot, because
 * every call casts the base TeamController's slot fields.
 */
using System;
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Team;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.AlbumScreen;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumTeamController : TeamController
    {
        /// <summary>
        /// Passed unchanged to every slot as its quality difference when swap mode starts.
        /// </summary>
        private const int AdditionInitialValue = -123456789;

        /// <summary>
        /// Carries the slot position, 0 to 7, and the card that slot held when it was tapped.
        /// </summary>
        private readonly Signal<int, CharacterCardID> _signalOnTeamChanged = new Signal<int, CharacterCardID>();

        public Signal<int, CharacterCardID> SignalOnTeamChanged { get { return _signalOnTeamChanged; } }

        /// <summary>
        /// Puts all eight slots into swap mode with the same starting difference: occupied slots
        /// listen to their card's click, and empty ones listen to their slot button.
        /// </summary>
        public void EnableForChange(PlayerClassTag playerClass)
        {
            var initValue = AdditionInitialValue;
            ((AlbumTeamSlot)AttackerSlot).EnableForChange(initValue);
            ((AlbumTeamSlot)DefenderSlot).EnableForChange(initValue);
            ((AlbumTeamSlot)MidfielderSlot).EnableForChange(initValue);
            ((AlbumTeamSlot)GoalKeeperSlot).EnableForChange(initValue);

            ((AlbumTeamSlot)AltAttackerSlot).EnableForChange(initValue);
            ((AlbumTeamSlot)AltDefenderSlot).EnableForChange(initValue);
            ((AlbumTeamSlot)AltMidfielderSlot).EnableForChange(initValue);
            ((AlbumTeamSlot)AltGoalKeeperSlot).EnableForChange(initValue);
        }

        /// <summary>
        /// Must run before any slot's card is replaced, because each slot unhooks its handler from
        /// the card view it holds at that moment.
        /// </summary>
        public void DisableForChange()
        {
            ((AlbumTeamSlot)AttackerSlot).DisableForChange();
            ((AlbumTeamSlot)MidfielderSlot).DisableForChange();
            ((AlbumTeamSlot)DefenderSlot).DisableForChange();
            ((AlbumTeamSlot)GoalKeeperSlot).DisableForChange();

            ((AlbumTeamSlot)AltAttackerSlot).DisableForChange();
            ((AlbumTeamSlot)AltMidfielderSlot).DisableForChange();
            ((AlbumTeamSlot)AltDefenderSlot).DisableForChange();
            ((AlbumTeamSlot)AltGoalKeeperSlot).DisableForChange();
        }

        public void ChangeTeamCard(int position, CharacterCardID newID)
        {
            // Leaving swap mode first unhooks the handlers from the old card views before
            // SetNewCard replaces them.
            DisableForChange();

            var oldID = CharacterCardID.Undefined;

            // Position map: 0 attacker, 1 defender, 2 midfielder, 3 goalkeeper, and 4 to 7 the
            // alternate slots in the same order; for example, 5 reads and replaces the alternate
            // defender.
            switch (position)
            {
                case 0:
                    // The old ID is read before SetNewCard, which replaces the slot's attached
                    // card.
                    oldID = AttackerSlot.AttachedPlayerCard.LinkedCardID;
                    ((AlbumTeamSlot)AttackerSlot).SetNewCard(newID);
                    break;
                case 1:
                    oldID = DefenderSlot.AttachedPlayerCard.LinkedCardID;
                    ((AlbumTeamSlot)DefenderSlot).SetNewCard(newID);
                    break;
                case 2:
                    oldID = MidfielderSlot.AttachedPlayerCard.LinkedCardID;
                    ((AlbumTeamSlot)MidfielderSlot).SetNewCard(newID);
                    break;
                case 3:
                    oldID = GoalKeeperSlot.AttachedPlayerCard.LinkedCardID;
                    ((AlbumTeamSlot)GoalKeeperSlot).SetNewCard(newID);
                    break;

                case 4:
                    oldID = AltAttackerSlot.AttachedPlayerCard.LinkedCardID;
                    ((AlbumTeamSlot)AltAttackerSlot).SetNewCard(newID);
                    break;
                case 5:
                    oldID = AltDefenderSlot.AttachedPlayerCard.LinkedCardID;
                    ((AlbumTeamSlot)AltDefenderSlot).SetNewCard(newID);
                    break;
                case 6:
                    oldID = AltMidfielderSlot.AttachedPlayerCard.LinkedCardID;
                    ((AlbumTeamSlot)AltMidfielderSlot).SetNewCard(newID);
                    break;
                case 7:
                    oldID = AltGoalKeeperSlot.AttachedPlayerCard.LinkedCardID;
                    ((AlbumTeamSlot)AltGoalKeeperSlot).SetNewCard(newID);
                    break;

                default:
                    // Any other position throws before a card changes, although swap mode has
                    // already been left on every slot.
                    throw new ArgumentOutOfRangeException("position");
            }

            // Keeps the global selection following the slot: if the replaced card was the selected
            // character, the new card becomes selected.
            if (oldID == CampaignGlobalData.SelectedCharacter.CardID)
            {
                Objects.LeveledCards.CardUtils.SelectCard(newID);
            }

            SoundManager.PlaySFX( SoundModel.Instance.UpgradeBought);
        }

        /// <summary>
        /// Chooses a replacement selection from the main slots in the order attacker, midfielder,
        /// defender, goalkeeper, taking the first occupied slot that has a defined card; if none
        /// qualifies, it logs an error and selects nothing.
        /// </summary>
        private void ChangeSelectedCard()
        {
            if (AttackerSlot.Occupied && AttackerSlot.AttachedPlayerCard.LinkedCardID != CharacterCardID.Undefined)
            {
                Objects.LeveledCards.CardUtils.SelectCard(AttackerSlot.AttachedPlayerCard.LinkedCardID);
                return;
            }

            if (MidfielderSlot.Occupied && MidfielderSlot.AttachedPlayerCard.LinkedCardID != CharacterCardID.Undefined)
            {
                Objects.LeveledCards.CardUtils.SelectCard(MidfielderSlot.AttachedPlayerCard.LinkedCardID);
                return;
            }

            if (DefenderSlot.Occupied && DefenderSlot.AttachedPlayerCard.LinkedCardID != CharacterCardID.Undefined)
            {
                Objects.LeveledCards.CardUtils.SelectCard(DefenderSlot.AttachedPlayerCard.LinkedCardID);
                return;
            }

            if (GoalKeeperSlot.Occupied && GoalKeeperSlot.AttachedPlayerCard.LinkedCardID != CharacterCardID.Undefined)
            {
                Objects.LeveledCards.CardUtils.SelectCard(GoalKeeperSlot.AttachedPlayerCard.LinkedCardID);
                return;
            }

            Debug.LogError("CANNOT FIND REPLACEMENT FOR SELECTED CARD!");
        }
    }
}

/*
 * Manages the bench figures beside the pitch. InitializeSeats gives each card an avatar, hides
 * seats with no card, and hides seat 0 as the player on the pitch. SubstitutePlayer shows the
 * previous player again and hides the seat holding the incoming card, with _playingPlayer carrying
 * that state between the two calls. The seats' Animator gets sad and celebrate bools, and
 * AnimateIdle clears both after every substitution.
 */
using Assets.Scripts.AI;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.Card;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Objects
{
    /// <summary>
    /// Handles the substitution seats in level
    /// </summary>
    public class SubstitutionSeats : MonoBehaviour
    {

        public List<PlayerAvatarController> Players;
        public Animator SeatsAnimator;

        private PlayerAvatarController _playingPlayer;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Cards are read by seat index for every seat in Players, so cards must hold at least
        /// Players.Count entries. An empty call returns with the seats untouched. If seat 0 has no
        /// card, no playing player is recorded.
        /// </summary>
        public void InitializeSeats(params LevelCardSetup[] cards)
        {
            if (cards.Length < 1)
                return;

            for (int i = 0; i < Players.Count; i++)
            {
                if (cards[i].CharacterSettings.CardID != CharacterCardID.Undefined)
                {
                    CharacterCardDefinition def = LeveledCardPresets.Instance.GetCardDefinition(cards[i].CharacterSettings.CardID);

                    Players[i].SetPlayer(def.AvatarDefinition, null, null);
                    Players[i].CardId = cards[i].CharacterSettings.CardID;

                    if (i == 0) //this should be the one playing, set the seat invisible
                    {
                        _playingPlayer = Players[i];
                        _playingPlayer.gameObject.SetActive(false);
                    }
                }
                else
                {
                    //there is no card here disable
                    Players[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only the first seat whose CardId matches is hidden. With no match every seat ends up
        /// visible and _playingPlayer stays null.
        /// </summary>
        public void SubstitutePlayer(CharacterCardID substitutedPlayer)
        {
            //Make the currently playing player visible again
            if (_playingPlayer != null)
            {
                _playingPlayer.gameObject.SetActive(true);
                _playingPlayer = null;
            }

            for (int i = 0; i < Players.Count; i++)
            {
                if (Players[i].CardId == substitutedPlayer)
                {
                    _playingPlayer = Players[i];
                    _playingPlayer.gameObject.SetActive(false);
                    break;
                }
            }

            AnimateIdle();
        }

        /// <summary>
        /// AnimateSad and AnimateHappy each set only their own bool, so both can be true at once
        /// until AnimateIdle clears them.
        /// </summary>
        public void AnimateSad()
        {
            if (SeatsAnimator)
                SeatsAnimator.SetBool("sad", true);
        }

        public void AnimateHappy()
        {
            if (SeatsAnimator)
                SeatsAnimator.SetBool("celebrate", true);
        }

        public void AnimateIdle()
        {
            if (SeatsAnimator)
            {
                SeatsAnimator.SetBool("celebrate", false);
                SeatsAnimator.SetBool("sad", false);
            }
        }
    }
}

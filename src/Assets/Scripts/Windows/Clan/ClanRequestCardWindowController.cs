/*
 * Window that lists the player's owned character cards allowed for a clan donation request,
 * grouped into common, rare, epic and legendary sections, and sends the request for the one
 * selected card. Before opening, it reads the clan level, gets the allowed rarity bit flags and
 * request limits from the clan definition, filters the cached cards, and grows or shrinks the pool
 * of PlayerCardController slots to match. ShowWindow and HideWindow add and remove the card-click
 * and button listeners as a pair. The selection arrives through
 * PlayerCardController.SignalOnCardClick, and the Request button is only visible while a card is
 * selected.
 */
using DorlaVia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan 
{
    public class ClanRequestCardWindowController : WindowControllerExtended 
    {
        [Space(10f)] // Param
        public ScrollRect BaseScroll;
        public Transform CommonArea;
        public GameObject CommonTitle;
        public Transform RareArea;
        public GameObject RareTitle;
        public Transform EpicArea;
        public GameObject EpicTitle;
        public Transform LegendaryArea;
        public GameObject LegendaryTitle;

        public Button Close;
        public Button Request;

        [Header("Limits")]
        public ClanCardLimitsDisplay RequestLimits;

        /// <summary>
        /// The last clicked card slot; its highlight is removed when another card is clicked.
        /// </summary>
        private PlayerCardController _selected;
        /// <summary>
        /// The four rarity lists are rebuilt on every RedrawCards call.
        /// </summary>
        private List<CharacterCard> _commonCards;
        private List<CharacterCard> _rareCards;
        private List<CharacterCard> _epicCards;
        private List<CharacterCard> _legendaryCards;
        
        /// <summary>
        /// Set by the first request and cleared on each open, so each opening of the window
        /// sends at most one request.
        /// </summary>
        private bool requested = false;

        #region Properties
        /// <summary>
        /// Card slots, starting with the PlayerCardController children already placed under the
        /// window.
        /// </summary>
        public List<PlayerCardController> AttachedCards { get; private set; }
        #endregion

        #region Callbacks
        /// <summary>
        /// Content is rebuilt on every open, so ownership and clan level are read fresh each time.
        /// </summary>
        protected internal override void PrepareToOpenWindow (object context) {
            requested = false;
            SelectedCard(null);
            RedrawContent();
        }

        protected internal override void ShowWindow() {
            base.ShowWindow();

            // The card-click signal is static, so HideWindow must remove this listener or a closed
            // window keeps reacting to card clicks.
            PlayerCardController.SignalOnCardClick.AddListener(SelectedCard);
            
            if (Close)
            {
                Close.onClick.AddListener(OnCloseClick);
            }

            if (Request)
            {
                Request.onClick.AddListener(OnRequestClick);
            }
        }

        protected internal override void HideWindow() {
            PlayerCardController.SignalOnCardClick.RemoveListener(SelectedCard);;

            if (Close)
            {
                Close.onClick.RemoveListener(OnCloseClick);
            }

            if (Request)
            {
                Request.onClick.RemoveListener(OnRequestClick);
            }
        }
        #endregion

        #region Rendering
        private void RedrawContent () {
            ClanData clan = ClanPlayFab.Instance.Clan;
            ClanDefinitionAndData def = GlobalData.ClanDefinition;
            int clanLevel = clan.ClanLevel;
            // GetComponentsInChildren with includeInactive also collects slots disabled by an
            // earlier redraw, so they can be reused.
            AttachedCards = transform.GetComponentsInChildren<PlayerCardController>(true).ToList();

            // A bit mask over rarity values: a rarity with value r is allowed when bit 1 << r is
            // set. For example, flags 3 allow the rarity values 0 and 1.
            int rarityFilters = def.GetRequestRarityFilterFlagsAtClanLevel(clanLevel);
            RedrawCards(rarityFilters);

            if (RequestLimits != null)
            {
                var limits = def.GetRequestLimitsByClanLevel(clanLevel);
                RequestLimits.Initialize(limits);
            }
        }

        private void RedrawCards (int flags) {

            // All available card ids; the filter below narrows them.
            List <CharacterCardID> ids = ABaseCardDefinition
                <CharacterCardID, CharacterCardDefinition>.GetAllAvailableCardIDs();
            
            // A card is kept only if it is owned and its rarity bit is set in flags.
            ids = ids.FindAll(x => ABaseCard
                    <CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>
                    .GetCachedCard(x).Data.Owned
                && (((1 << (int) ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>
                        .GetCachedCard(x).Definition.Rarity) & flags) != 0));
            
            // Need to Instantiate New Cards
            if (AttachedCards.Count < ids.Count) {
                // New slots are clones of the first slot under the same parent, so at least one
                // slot must already exist.
                GameObject cloneObj = AttachedCards[0].gameObject;
                Transform parentTransform = cloneObj.transform.parent;
                // For example, 3 slots and 10 matching cards add 7 clones.
                int diff = ids.Count - AttachedCards.Count;
                for (int i = 0; i < diff; ++i) {
                    GameObject newObj =
                        Instantiate(cloneObj, parentTransform, false);
                    AttachedCards.Add(newObj.GetComponent<PlayerCardController>());
                }
            }
            
            // Need to Disable Cards. This should never happen!
            else if (AttachedCards.Count > ids.Count) {
                Debug.LogWarning("Too many cards pre-attached! Disabling...");
                // The loop walks backward from the end so that removing entries does not shift the
                // indexes still to be visited.
                for (int i = AttachedCards.Count - 1; i >= ids.Count; --i) {
                    PlayerCardController toBeDisabled = AttachedCards[i];
                    toBeDisabled.gameObject.SetActive(false);
                    AttachedCards.Remove(toBeDisabled);
                }
            }
            
            _commonCards = new List<CharacterCard>();
            _rareCards = new List<CharacterCard>();
            _epicCards = new List<CharacterCard>();
            _legendaryCards = new List<CharacterCard>();

            // Each kept card goes into the list for its rarity; the default case drops any other
            // rarity value.
            foreach (CharacterCardID cid in ids) {
                var value = ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>
                    .GetCachedCard(cid);

                switch (value.Definition.Rarity)
                {
                    case RarityTag.Common:
                        _commonCards.Add(value);
                        break;
                    case RarityTag.Rare:
                        _rareCards.Add(value);
                        break;
                    case RarityTag.Epic:
                        _epicCards.Add(value);
                        break;
                    case RarityTag.Legendary:
                        _legendaryCards.Add(value);
                        break;
                    default:
                        break;
                }
            }

            // startIndex carries over so each section takes the next block of slots. For example,
            // 4 common and 3 rare cards use slots 0 to 3 and then 4 to 6.
            int startIndex = 0;
            startIndex = SetCardsInRarirty(_commonCards, CommonArea, CommonTitle, startIndex);
            startIndex = SetCardsInRarirty(_rareCards, RareArea, RareTitle, startIndex);
            startIndex = SetCardsInRarirty(_epicCards, EpicArea, EpicTitle, startIndex);
            startIndex = SetCardsInRarirty(_legendaryCards, LegendaryArea, LegendaryTitle, startIndex);
        }
        
        private void SetScrollPos() {
            if (BaseScroll) {
                // A vertical normalized position of 1 is the top of a ScrollRect.
                BaseScroll.verticalNormalizedPosition = 1;
            }
        }
        #endregion

        #region Interaction
        /// <summary>
        /// The previous highlight is cleared before the new card is stored; a null argument clears
        /// the selection and hides Request.
        /// </summary>
        private void SelectedCard (PlayerCardController select)
        {
            if (_selected != null) {
                _selected.RemoveHighlight();
            }
            
            _selected = select;

            if (Request)
            {
                Request.gameObject.SetActive(_selected != null);
            }
        }

        /// <summary>
        /// Sorts one rarity's cards by AvailableFromLvl, links them to consecutive slots starting
        /// at startIndex, and moves those slots under area. It returns the next free slot index,
        /// and hides the area and title when the list is empty.
        /// </summary>
        private int SetCardsInRarirty(List<CharacterCard> rarityCards, Transform area, GameObject title, int startIndex)
        {
            bool titleActive = false;
            int nextIndex = startIndex;

            if (rarityCards != null && rarityCards.Count > 0)
            {
                titleActive = true;

                //Sort by lvl available
                rarityCards.Sort(delegate (CharacterCard a, CharacterCard b)
                {
                    // Comparing b to a sorts in descending order, so a card available from level 5
                    // comes before one from level 2.
                    return b.Definition.AvailableFromLvl.CompareTo(a.Definition.AvailableFromLvl);
                });

                for (int i = 0; i < rarityCards.Count; i++)
                {
                    int port = startIndex + i;
                    AttachedCards[port].gameObject.SetActive(true);
                    AttachedCards[port].LinkCard(rarityCards[i].ID);
                    AttachedCards[port].transform.SetParent(area);
                }

                nextIndex = startIndex + rarityCards.Count;
            }


            // Request visibility is reapplied on each redraw so it always follows the current
            // selection.
            if (Request)
            {
                Request.gameObject.SetActive(_selected != null);
            }

            if (area != null)
            {
                area.gameObject.SetActive(titleActive);
            }

            if (title != null)
            {
                title.gameObject.SetActive(titleActive);
            }

            return nextIndex;
        }
        #endregion

        #region Close and Restart
        private void OnCloseClick()
        {
            CloseWindow();
        }

        /// <summary>
        /// OnRequestClick needs _selected, which the button's visibility guarantees. It sends the
        /// linked card's string id with the clan id, sets the donation cache's dirty flag and
        /// closes the window.
        /// </summary>
        private void OnRequestClick()
        {
            if (!requested)
            {
                requested = true;

                ClanPlayFab.Instance.ClanDonationRequest(CardIDUtils.ToStringID(_selected.LinkedCardID), ClanPlayFab.Instance.Clan.ClanID);

                GlobalData.ClanDefinition.donationsCached.SetDirty(true);

                CloseWindow();
            }
        }

        #endregion
    }
}

/*
 * Counts collectible cards that have enough copies for their next level, and those among them
 * still marked new, across character, hat and accessory cards as selected by the three flags. The
 * badge then shows the new count on the new-card background if there are any new cards. Otherwise
 * it shows the upgrade count on the normal background, and it hides when both counts are zero. A
 * recount runs on card data changes, window closing, album tab changes, cancelled new states, and
 * the first screen change after each visit to the level screen. Every recount resets both totals
 * and refills them through the generic per-type pass.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.AlbumScreen;
using DorlaVia.View.Window;
using System;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Navigation
{
    public class PlayerUpgradeHint : MonoBehaviour
    {
        public GameObject upgrade;
        public TextMeshProUGUI number;
        public GameObject NewPlayerBG;
        public GameObject NormalBG;

        [Space(5)]
        public bool CheckCharacterCards = true;
        public bool CheckHatCards = true;
        public bool CheckAccessoryCards = true;

        [Header("If In Album:")]
        public AlbumScreenController AlbumScreenController;

        /// <summary>
        /// Card totals from the last recount. numNewCards never exceeds numUpgradeCards, because a
        /// new card is counted only when it also has enough copies.
        /// </summary>
        private int _numNewCards;
        private int _numUpgradeCards;
        /// <summary>
        /// Whether the screen-change recount has already run since the level screen was last
        /// current. It starts false, so the first screen change to any other screen recounts.
        /// </summary>
        private bool _checked;

        private void Start()
        {
            ScreenMgr.OnScreenChangedSignal.AddListener(OnScreenChanged);
            WindowMgr.OnWindowEventSignal.AddListener(OnWindowChanged);


            if (AlbumScreenController != null)
            {
                AlbumScreenController.OnActiveTabChanged.AddListener(OnAlbumTabChanged);
            }

            // These static signals stay subscribed until OnDestroy, so card changes trigger a
            // recount even while this object is disabled.
            CharacterCardData.SignalNotifyChange.AddListener(OnCardDataChange);
            HatCardData.SignalNotifyChange.AddListener(OnCardDataChange);
            AccessoryCardData.SignalNotifyChange.AddListener(OnCardDataChange);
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

            if (AlbumScreenController != null)
            {
                AlbumScreenController.OnActiveTabChanged.RemoveListener(OnAlbumTabChanged);
            }
            // Each static signal is checked for null before the handler is removed.
            if (CharacterCardData.SignalNotifyChange != null)
            {
                CharacterCardData.SignalNotifyChange.RemoveListener(OnCardDataChange);
            }
            if (HatCardData.SignalNotifyChange != null)
            {
                HatCardData.SignalNotifyChange.RemoveListener(OnCardDataChange);
            }
            if (AccessoryCardData.SignalNotifyChange != null)
            {
                AccessoryCardData.SignalNotifyChange.RemoveListener(OnCardDataChange);
            }
        }

        private void OnCardDataChange()
        {
            CheckNumsOfPlayers();
            UpdateUpgrade();
        }

        private void OnWindowChanged(WindowEventType type, WindowDetail detail)
        {
            if (type == WindowEventType.Closing)
            {
                CheckNumsOfPlayers();
                UpdateUpgrade();
            }
        }

        private void OnAlbumTabChanged()
        {
            CheckNumsOfPlayers();
            UpdateUpgrade();
        }

        private void OnNewStateCancel(CharacterCardData data)
        {
            CheckNumsOfPlayers();
            UpdateUpgrade();
        }

        private void OnEnable()
        {
            // Unlike the signals hooked in Start, this event is followed only while the object is
            // enabled. It is removed in OnDisable, so re-enabling does not add the handler twice.
            CharacterCardData.OnNewStateCancel += OnNewStateCancel;
        }

        private void OnDisable()
        {
            CharacterCardData.OnNewStateCancel -= OnNewStateCancel;
        }

        void OnScreenChanged(string screenID)
        {
            // After the first recount, later changes between other screens do nothing until
            // entering the level screen re-arms the check. For example, the sequence level screen,
            // then main, then album recounts only on main.
            if (screenID != ScreenIDs.LEVEL_SCREEN)
            {
                if (!_checked)
                {
                    CheckNumsOfPlayers();
                    UpdateUpgrade();

                    _checked = true;
                }
            }
            else
            {
                _checked = false;
            }
        }

        void UpdateUpgrade()
        {
            // New cards take priority. With 2 new and 5 upgradable cards the badge reads 2 on the
            // new-card background; with 0 new and 5 upgradable it reads 5 on the normal
            // background.
            bool show = false;

            if (_numNewCards > 0)
            {
                show = true;

                if (number != null)
                {
                    number.text = this._numNewCards.ToString();
                }

                if (this.NewPlayerBG != null)
                {
                    this.NewPlayerBG.SetActive(true);
                }

                if (this.NormalBG != null)
                {
                    this.NormalBG.SetActive(false);
                }
            }
            else if (_numUpgradeCards > 0)
            {
                show = true;

                if (number != null)
                {
                    number.text = this._numUpgradeCards.ToString();
                }

                if (this.NewPlayerBG != null)
                {
                    this.NewPlayerBG.SetActive(false);
                }

                if (this.NormalBG != null)
                {
                    this.NormalBG.SetActive(true);
                }
            }
            else
            {
                // With nothing to show, the text is cleared and the badge is hidden, while the two
                // backgrounds keep their last state.
                if (number != null)
                {
                    number.text = string.Empty;
                }
            }

            if (upgrade != null)
            {
                upgrade.SetActive(show);
            }
        }

        void CheckNumsOfPlayers()
        {
            // Both totals are reset here and then added to by reference for each enabled card
            // type, so the order of the three passes does not change the result.
            _numNewCards = 0;
            _numUpgradeCards = 0;


            if (this.CheckCharacterCards)
            {
                this.CheckNumsOfPlayers<CharacterCardID, CharacterCardDefinition, CharacterCard>(
                    CharacterCardDefinition.Definitions,
                    CharacterCard.GetCachedCard,
                    ref this._numNewCards,
                    ref this._numUpgradeCards
                );
            }

            if (this.CheckAccessoryCards)
            {
                this.CheckNumsOfPlayers<Assets.Scripts.Data.Character.AccessoryID, AccessoryDefinition, AccessoryCard>(
                    AccessoryDefinition.Definitions,
                    Assets.Scripts.Objects.LeveledCards.Equipment.AccessoryCard.GetCachedCard,
                    ref this._numNewCards,
                    ref this._numUpgradeCards
                );
            }

            if (this.CheckHatCards)
            {
                this.CheckNumsOfPlayers<Assets.Scripts.Data.Character.HatID, HatDefinition, HatCard>(
                    HatDefinition.Definitions,
                    Assets.Scripts.Objects.LeveledCards.Equipment.HatCard.GetCachedCard,
                    ref this._numNewCards,
                    ref this._numUpgradeCards
                );
            }


        }

        /// <summary>
        /// Walks every definition of one card type and fetches its cached card by ID. A card is
        /// counted when it has data, is upgradable and owns at least as many copies as the next
        /// level needs. A null definitions array counts nothing.
        /// </summary>
        void CheckNumsOfPlayers<TID, TDef, TCard>(
            TDef[] definitions,
            Func<TID, TCard> getCachedCardFunc,
            ref int numNewCards,
            ref int numUpgradeCards
        )
            where TDef : ICardDef<TID>
            where TCard : ICard<TID>
        {
            if (definitions == null)
            {
                return;
            }

            for (int i = 0; i < definitions.Length; i++)
            {
                var tID = definitions[i].ID;

                var card = getCachedCardFunc(tID);
                // A card with no cached instance or no data, or one that is not upgradable, is
                // skipped and affects neither total.
                if (card == null)
                {
                    continue;
                }

                var data = card.IData;
                if (data == null || !CardUpgradeConstants.IsUpgradable(card))
                {
                    continue;
                }

                // Compares against the requirement for Level + 1. If reaching level 3 needs 10
                // copies, a level-2 card with 10 copies counts and one with 9 does not.
                bool notEnoughCards = data.NumOfCardsOwned < CardUpgradeConstants.GetNeededCardsForLevelUpgrade(data.Level + 1);
                if (!notEnoughCards)
                {
                    numUpgradeCards++;
                }

                // A new card without enough copies is not counted at all, so the new-card badge
                // appears only for cards that are also upgradable.
                if (data.NewCard && !notEnoughCards)
                {
                    numNewCards++;
                }
            }
        }
    }
}

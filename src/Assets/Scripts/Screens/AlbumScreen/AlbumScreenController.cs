/*
 * Album screen. At initialization it sizes each stack from the number of members in its ID enum.
 * On activation it subscribes RefreshScreen to the three card-data change signals and to player
 * level changes, refreshes every stack, and opens the Character tab. Deactivation undoes those
 * subscriptions and resets any pending player card. Between OnScreenReady and OnScreenClosing,
 * inventory loads also trigger RefreshScreen. HandleGameEvent answers upgrade and tutorial events
 * by finding player card controllers by ID. ChangeTab shows only the matching stack and dispatches
 * OnActiveTabChanged.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data.Campaign;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Character;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using System.Collections.Generic;
using System;

namespace Assets.Scripts.Screens.AlbumScreen
    {
    /// <summary>
    /// Screen that showcases all the cards the player owns, with there current levels.
    /// </summary>
    public class AlbumScreenController : PuppetBaseScreenController
        {
            // Editor
            [Header("References")]
            public AlbumSelectedCardScroller NewCardHintArrow;

            public Button GetMoreCardsButton;
            public Button InfoButton;
            public GameObject InfoBubble;
            [Space(5)]

            // Card Stacks
            public AlbumCardStackPlayers CardStackPlayers;
            public AlbumCardStackHats CardStackHats;
            public AlbumCardStackAccessories CardStackAccessories;

            [Space(5)]
            [Header("Tutorial")]
            // Experimental handling of Album tutorial
            public TutorialAlbumController AlbumController;
            public TutorialTask Tutorial1;
            public TutorialTask Tutorial2;

            // Component that holdes all of the cards in it for the purpose of updating his height dinamicaly
            // with the number of cards registered.
            public GameObject RootObject;

            /// <summary>
            /// A new list is allocated on every read. The order (players, hats, accessories) sets
            /// the order in which RefreshScreen and ChangeTab visit the stacks.
            /// </summary>
            public List<IAlbumCardsStack> CardStacks => new List<IAlbumCardsStack>
            {
                CardStackPlayers,
                CardStackHats,
                CardStackAccessories
            };

            public AlbumTab ActiveTab { get; private set; }

            // State
            private PlayerCardController _lastClickedPlayerCard;
            private PlayerCardController _playerCardToChange;
            public Signal OnActiveTabChanged => _onActiveTabChanged;

            private readonly Signal _onActiveTabChanged = new Signal();

            CharacterCardID tutorialSecurityCardId;
            bool _infoBubbleShowing;

            public override void InitializeScreen()
            {
                base.InitializeScreen();

                // Needed To Set card array with the number of existing cards
                CardStackPlayers.PrepareAttachedCardsCount(Enum.GetValues(typeof(Objects.LeveledCards.Presets.CharacterCardID)).Length);
                CardStackHats.PrepareAttachedCardsCount(Enum.GetValues(typeof(HatID)).Length);
                CardStackAccessories.PrepareAttachedCardsCount(Enum.GetValues(typeof(AccessoryID)).Length);
            }

            public override void OnScreenActiveChange(bool active)
            {
                base.OnScreenActiveChange(active);
                if (active)
                {
                    OnScreenActivated();
                }
                else
                {
                    OnScreenDeactivated();
                }
            }

            private void OnScreenActivated()
            {
                // The flag follows whatever active state InfoBubble kept.
                _infoBubbleShowing = InfoBubble != null && InfoBubble.activeSelf;
                _lastClickedPlayerCard = null;
                // Each AddListener here has a matching RemoveListener in OnScreenDeactivated.
                CharacterCardData.SignalNotifyChange.AddListener(RefreshScreen);
                HatCardData.SignalNotifyChange.AddListener(RefreshScreen);
                AccessoryCardData.SignalNotifyChange.AddListener(RefreshScreen);
                PlayfabManager.Instance.Player.SignalOnLevelChanged.AddListener(OnProfileLevelChanged);
                // Refreshing before ChangeTab binds the controllers, so the highlight lookup in
                // ChangeTab can find the selected cards.
                RefreshScreen();
                ChangeTab(AlbumTab.Character);

                if (GetMoreCardsButton != null)
                {
                    GetMoreCardsButton.onClick.AddListener(OnGetMoreCardsClick);
                }
                if (InfoButton)
                {
                    InfoButton.onClick.AddListener(OnInfoClick);
                }

            }

            private void OnScreenDeactivated()
            {

                CharacterCardData.SignalNotifyChange.RemoveListener(RefreshScreen);
                HatCardData.SignalNotifyChange.RemoveListener(RefreshScreen);
                AccessoryCardData.SignalNotifyChange.RemoveListener(RefreshScreen);
                // PlayfabManager.Instance is null-checked here but not in OnScreenActivated.
                if (PlayfabManager.Instance != null)
                {
                    PlayfabManager.Instance.Player.SignalOnLevelChanged.RemoveListener(OnProfileLevelChanged);
                }
                if (GetMoreCardsButton != null)
                {
                    GetMoreCardsButton.onClick.RemoveListener(OnGetMoreCardsClick);
                }
                if (InfoButton)
                {
                    InfoButton.onClick.RemoveListener(OnInfoClick);
                }
                // A pending player card is returned to its default state and relinked before the
                // reference is dropped.
                if (_playerCardToChange != null)
                {
                    _playerCardToChange.SetDefaultState();
                    // Relink self to refresh nut required for stats yet
                    _playerCardToChange.LinkSelf();
                    _playerCardToChange = null;
                }
            }

            // Use this for initialization
            private void Start()
            {

            }

            /// <summary>
            /// param is unboxed to the type each event expects; any other boxed type makes the cast
            /// throw InvalidCastException. stopPropagation is set to true for every event, whether
            /// or not it was handled.
            /// </summary>
            public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
            {
                if (eventID == UpgradeCardController.PropagationEventName && param != null)
                {
                    CharacterCardID cardToUpdateID = (CharacterCardID)param;
                    PlayerCardController cardOnStack = GetCardFromStacks(cardToUpdateID);
                    UpdateCardState(cardOnStack);
                }
                else if (eventID == AddPlayerToSlotTutorial.AddPlayerSlotTutID && param != null)
                {
                    int tutorialID = (int)param;
                    if (tutorialID == 1)
                    {
                        // For tutorial step 1, this acts as a click on the player card whose ID
                        // comes from CardIDUtils.DefaultSecond.
                        GetCardFromStacks(CardIDUtils.ToEnum(CardIDUtils.DefaultSecond)).OnCardClicked();
                    }
                }
                else if (eventID == UpgradePlayerTutorial.UpgradePlayerTutID && param != null)
                {
                    int tutorialID = (int)param;
                    if (tutorialID == 1)
                    {
                        // For tutorial step 1 of the upgrade tutorial, this clicks the player card
                        // with the CardIDUtils.Default ID.
                        PlayerCardController card = GetCardFromStacks(CardIDUtils.ToEnum(CardIDUtils.Default));
                        card.OnCardClicked();
                    }
                }
                stopPropagation = true;
            }

            private void OnProfileLevelChanged(int newLvl)
            {
                RefreshScreen();
            }

            public void RefreshScreen()
            {
                // CardStacks builds a fresh list on each loop check and on each access.
                for (int i = 0; i < CardStacks.Count; i++)
                    CardStacks[i].UpdateCardsState();
            
                // The layout is rebuilt in the same frame, so RootObject's size follows the
                // refreshed card count.
                if (RootObject)
                    LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)RootObject.transform);
            }

            /// <summary>
            /// Each overload sends the lookup to the stack for its ID type and returns null when
            /// that ID is not bound.
            /// </summary>
            public PlayerCardController GetCardFromStacks(CharacterCardID cardToFind)
            {
                return CardStackPlayers.GetCardControllerByID(cardToFind);
            }

            public HatCardController GetCardFromStacks(HatID cardToFind)
            {
                return CardStackHats.GetCardControllerByID(cardToFind);
            }

            public AccessoryCardController GetCardFromStacks(AccessoryID cardToFind)
            {
                return CardStackAccessories.GetCardControllerByID(cardToFind);
            }

            private void UpdateCardState(PlayerCardController playerCard)
            {
                // A null controller (ID not found) is ignored; otherwise relinking refreshes its
                // display.
                if (playerCard == null) return;
                playerCard.LinkSelf();
            }

        public override void OnScreenReady()
            {
            base.OnScreenReady();
            // This subscription lasts from ready to closing, across any number of activations.
            PlayfabManager.Instance.SignalOnInventoryLoaded.AddListener(RefreshScreen);
            }

            public override void OnScreenClosing()
            {
            base.OnScreenClosing();
            PlayfabManager.Instance.SignalOnInventoryLoaded.RemoveListener(RefreshScreen);
            // Positions are saved every time the screen closes.
            InventoryServer.Instance.SavePositions();
            }

            public override void OnScreenFocusChange(bool hasFocus)
            {
            base.OnScreenFocusChange(hasFocus);
            if (hasFocus)
            {
                // Send analytics event
                FirebaseManager.LogNewScreen(ScreenID.Album.ToString(), FirebaseManager.PuppetScreenClass.Menu);
            }
            }

            public void TutorialAlbumBtnWindowCallback(WindowReturnData windowReturnData)
            {

            }

            public void OnGetMoreCardsClick()
            {
                WindowExt.ShowShop(NewShopWindowController.Tab.Offers);
            }

            public void OnInfoClick()
            {
                if (InfoBubble != null)
                {
                    // The flag tracks visibility. Because DeactivateInfoWindowFlag resets it
                    // without hiding the bubble, the next click will show the bubble.
                    _infoBubbleShowing = !_infoBubbleShowing;
                    InfoBubble.gameObject.SetActive(_infoBubbleShowing);
                }
            }

            public void DeactivateInfoWindowFlag()
            {
                _infoBubbleShowing = false;
            }

            /// <summary>
            /// A tab that matches no stack hides all three. Each matching stack is activated before
            /// it highlights its selected card.
            /// </summary>
            public void ChangeTab(AlbumTab targetTab)
            {
                foreach (var stack in CardStacks)
                {
                    bool isMatch = stack.TabToDisplayIn == targetTab;
                    stack.gameObject.SetActive(isMatch);
                    if (isMatch)
                    {
                        stack.HighlightSelectedCard();
                    }
                }

                // ActiveTab is set before dispatch, so listeners read the new tab.
                ActiveTab = targetTab;

                OnActiveTabChanged.Dispatch();
            }
        }
    }

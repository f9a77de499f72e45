/*
 * Shows a chest being opened and grants what is inside. PrepareToOpenWindow accepts one of three
 * contexts: a ChestFullID whose rewards are rolled locally, an int slot index whose rewards come
 * from the server's slot record, or a ClaimChestParams with ready-made reward lists. Each branch
 * fills the reward display and the reward-list fields. The chest becomes tappable only after the
 * window has opened. When the display signals that its animation is done, the stored rewards are
 * added to the player's inventory, and the close button comes back 1.5 seconds later. Closing also
 * records a one-time chest tutorial step.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class ClaimChestController : WindowControllerExtended
    {
        [Header("Reward display")]
        public TextMeshProUGUI TapToOpenText;
        public OpenChestVideoReward VideoRewardButton;
        public ChestRewardsDisplay ChestRewardsDisplay;
        [Header("Buttons")]
        public Button CloseButton;

        /// <summary>
        /// These reward lists are captured during preparation and granted only after the opening
        /// animation. A branch assigns them only when its context yields at least one reward.
        /// </summary>
        [SerializeField]
        List<CurrencyAmount> _currencyRewards;
        List<CharacterCardAmount> _cardRewards;
        List<HatCardAmount> _hatRewards;
        List<AccessoryCardAmount> _accessoryRewards;

        private bool ActiveTutorial = false;

        protected internal override void PrepareToOpenWindow(object context)
        {
            // Any TutorialMainWindow present in the scene marks a tutorial as running.
            var tutorialMainWindow = FindObjectsOfType(typeof(TutorialMainWindow)) as TutorialMainWindow[];
            if (tutorialMainWindow.Length > 0)
                ActiveTutorial = true;


            // Tapping is held off until OnWindowOpened, so the chest cannot be opened while the
            // window is still opening.
            ChestRewardsDisplay.ChestInteractable = false;

            ChestFullID chestFullId = ChestFullID.Default();
            Chest chest = null;

            List<CurrencyAmount> currencyRewards = new List<CurrencyAmount>();
            List<CharacterCardAmount> cardRewards = new List<CharacterCardAmount>();
            List<HatCardAmount> hatRewards = new List<HatCardAmount>();
            List<AccessoryCardAmount> accessoryRewards = new List<AccessoryCardAmount>();

            // The close button starts visible, and each branch that finds rewards hides it. A
            // chest with no rewards, or an unknown context, can therefore still be closed.
            ResetSetup();
            if (context is ChestFullID)
            {
                chestFullId = (ChestFullID)context;
                chest = SoccerCurrency.SoccerInstance.GetChest(chestFullId.ChestID, chestFullId.SecondaryID);
                if (chest != null)
                {
                    if (TapToOpenText != null) TapToOpenText.enabled = true;

                    // Rewards are rolled from the chest's conditional reward table. This path
                    // yields only currency and character cards, so empty hat and accessory lists
                    // go to the display.
                    chest.ConditionalReward.GenerateRewards(ref currencyRewards, ref cardRewards, true);

                    if ((currencyRewards.Count + cardRewards.Count) > 0)
                    {
                        CloseButton.gameObject.SetActive(false);
                        ChestRewardsDisplay.SetChest(chest);
                        ChestRewardsDisplay.SetRewards(currencyRewards, cardRewards, new List<HatCardAmount>(), new List<AccessoryCardAmount>());
                        _currencyRewards = currencyRewards;
                        _cardRewards = cardRewards;
                        _hatRewards = hatRewards;
                        _accessoryRewards = accessoryRewards;
                    }
                }
            }
            else if (context is int)
            {
                // Slot context: the int selects a stored chest slot, which is read through
                // GetTruhla.
                int truhla = (int)context;

                var truhlu = GlobalData.TruhlyData.GetTruhla(truhla);
                
                // A slot holding ChestID.None has nothing to open, so no rewards are shown and the
                // close button stays.
                if (truhlu.ChestID != ChestID.None)
                {
                    chestFullId = new ChestFullID(truhlu.ChestID, truhlu.ChestSecondaryID);
                    chest = SoccerCurrency.SoccerInstance.GetChest(chestFullId.ChestID, chestFullId.SecondaryID);
                    if (chest != null)
                    {
                        if (TapToOpenText != null) TapToOpenText.enabled = true;

                        int gift = 0;

                        // Only slots 1 to 4 have server reward records, looked up as "Slot1" to
                        // "Slot4"; for example truhla 2 reads Slot2. Other indices still show the
                        // chest but get no rewards and no gift.
                        if (truhla >= 1 && truhla <= 4)
                        {
                            var slotName = "Slot" + truhla;
                            ChestSlotReward serverReward = ChestManager.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(slotName));

                            if (serverReward != null)
                            {
                                foreach (var currReward in serverReward.Currs)
                                {
                                    // Server currency IDs index the Abbreviations table, and the
                                    // result goes through SaveIDtoID before being added to the
                                    // list.
                                    CurrencyAmount.AddCurrencyAmount(ref currencyRewards, CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[currReward.ID]), currReward.Amount);
                                }

                                foreach (var cardReward in serverReward.Cards)
                                {
                                    CharacterCardAmount.AddCardAmount(ref cardRewards, CardDef.StringToID(cardReward.ID), cardReward.Amount);
                                }

                                // Hat and accessory collections may be null in the server record,
                                // and are skipped when they are.
                                if (serverReward.Hats != null)
                                {
                                    foreach (var hatReward in serverReward.Hats)
                                    {
                                        // Enum.Parse throws if the server name is not a HatID
                                        // member, which stops preparation partway.
                                        HatCardAmount.AddCardAmount(ref hatRewards, (global::Assets.Scripts.Data.Character.HatID)Enum.Parse(typeof(global::Assets.Scripts.Data.Character.HatID), hatReward.ID), hatReward.Amount);
                                    }
                                }

                                if (serverReward.Accessories != null)
                                {
                                    foreach (var accessoryReward in serverReward.Accessories)
                                    {
                                        AccessoryCardAmount.AddCardAmount(ref accessoryRewards, (global::Assets.Scripts.Data.Character.AccessoryID)Enum.Parse(typeof(global::Assets.Scripts.Data.Character.AccessoryID), accessoryReward.ID), accessoryReward.Amount);
                                    }
                                }
                            }

                            // Gift is 0 when the slot has no server record.
                            gift = serverReward != null ? serverReward.Gift : 0;
                        }

                        // ClearTruhlu runs as soon as the contents have been read, before anything
                        // is granted by the animation callback.
                        GlobalData.TruhlyData.ClearTruhlu(truhla);

                        // All four lists count here, so a chest holding only a hat is still shown.
                        if ((currencyRewards.Count + cardRewards.Count + hatRewards.Count + accessoryRewards.Count) > 0)
                        {
                            CloseButton.gameObject.SetActive(false);
                            ChestRewardsDisplay.SetChest(chest);
                            ChestRewardsDisplay.SetRewards(currencyRewards, cardRewards, hatRewards, accessoryRewards, gift);

                            _currencyRewards = currencyRewards;
                            _cardRewards = cardRewards;
                            _hatRewards = hatRewards;
                            _accessoryRewards = accessoryRewards;
                        }
                    }
                }
            }
            else if (context is ClaimChestParams)
            {
                // Params branch: the caller's lists are stored by reference and granted later by
                // ApplyRewards. None of them may be null, because each Count is read.
                ClaimChestParams chestParams = (ClaimChestParams)context;
                chest = SoccerCurrency.SoccerInstance.GetChest(chestParams.ChestID, chestParams.SecondaryID);
                if (chest != null)
                {
                    if (TapToOpenText != null) TapToOpenText.enabled = true;
                    if (chestParams.CurrencyRewards.Count + chestParams.CardRewards.Count + chestParams.HatRewards.Count + chestParams.AccessoryRewards.Count > 0)
                    {
                        CloseButton.gameObject.SetActive(false);
                        ChestRewardsDisplay.SetChest(chest);
                        ChestRewardsDisplay.SetRewards(chestParams.CurrencyRewards, chestParams.CardRewards,
                            chestParams.HatRewards, chestParams.AccessoryRewards, chestParams.Gift);
                        _currencyRewards = chestParams.CurrencyRewards;
                        _cardRewards = chestParams.CardRewards;
                        _hatRewards = chestParams.HatRewards;
                        _accessoryRewards = chestParams.AccessoryRewards;
                    }
                }
            }
            else
            {
                // Any other context type leaves the display untouched and skips the video button
                // setup.
                return;
            }
            // Only the ChestFullID and slot branches set chestFullId. Otherwise the button
            // receives the ChestID of ChestFullID.Default().
            if (VideoRewardButton)
                VideoRewardButton.ChestID = chestFullId.ChestID;
        }

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();
            // Tapping is enabled only here, once the window is fully open.
            ChestRewardsDisplay.ChestInteractable = true;
            
            FirebaseManager.LogNewScreen(WindowID.ClaimChest.ToString(), FirebaseManager.PuppetScreenClass.Menu);
        }

        protected internal override void ShowWindow()
        {
            base.ShowWindow();
            // Listeners are added on show and removed on hide, so repeated openings do not stack
            // callbacks.
            CloseButton.onClick.AddListener(OnCloseClicked);
            ChestRewardsDisplay.OnAnimationDoneSignal.AddListener(OnCardAnimationDone);
        }

        protected internal override void HideWindow()
        {
            base.HideWindow();
            CloseButton.onClick.RemoveListener(OnCloseClicked);
            ChestRewardsDisplay.OnAnimationDoneSignal.RemoveListener(OnCardAnimationDone);
        }


        private void ResetSetup()
        {
            CloseButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Grants every stored list. It runs from the animation-done signal, so the grant happens
        /// once per signal.
        /// </summary>
        void ApplyRewards()
        {
            Currency.Instance.AddCurrencies(_currencyRewards);
            CharacterCard.UnlockAndAddCards(_cardRewards);
            HatCard.UnlockAndAddCards(_hatRewards);
            AccessoryCard.UnlockAndAddCards(_accessoryRewards);
        }

        private void OnCardAnimationDone()
        {
            ApplyRewards();
            // Invoke finds the method by its name string, so renaming ActivateCloseButton would
            // break this delay.
            this.Invoke("ActivateCloseButton", 1.5f);
        }

        void ActivateCloseButton()
        {
            CloseButton.gameObject.SetActive(true);
        }

        void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // The chest tutorial step is recorded only on a close after exactly two multiplayer
            // wins, and only if it has not been played yet.
            if (GlobalData.StatsData.MatchesWonMultiplayer == 2 && !GlobalData.HintsData.ChestTutorial3Played)
            {
                GlobalData.HintsData.TutorialCompleted(new List<string>() {"ChestTutorial3Played"});
                GlobalData.HintsData.Save();
                
                FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._3_2_chest1End);
            }
            CloseWindow();
        }

    }

    /// <summary>
    /// Context for opening a chest whose rewards were decided beforehand. PrepareToOpenWindow reads
    /// every list's Count, so none may be null.
    /// </summary>
    public class ClaimChestParams
    {
        public ChestID ChestID;
        public ChestSecondaryID SecondaryID;
        public List<CurrencyAmount> CurrencyRewards;
        public List<CharacterCardAmount> CardRewards;
        public List<HatCardAmount> HatRewards;
        public List<AccessoryCardAmount> AccessoryRewards;
        /// <summary>
        /// Passed straight to the reward display together with the lists.
        /// </summary>
        public int Gift;

        public ClaimChestParams(ChestID chestID, ChestSecondaryID secondaryID, List<CurrencyAmount> currencyRewards, List<CharacterCardAmount> cardRewards,
            List<HatCardAmount> hatRewards, List<AccessoryCardAmount> accessoryRewards, int gift)
        {
            ChestID = chestID;
            SecondaryID = secondaryID;
            CurrencyRewards = currencyRewards;
            CardRewards = cardRewards;
            HatRewards = hatRewards;
            AccessoryRewards = accessoryRewards;
            Gift = gift;
        }
    }
}

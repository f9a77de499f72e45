/*
 * Runs the reveal of an opened chest's rewards. SetRewards fills pooled views under the preview
 * container and orders them into one display array: shuffled character cards, then hats,
 * accessories, currencies and finally the video gift. Every chest tap goes to OnChestClick. The
 * first tap waits for the chest-open animation event. Later taps either speed up the reward still
 * animating or reveal the next one and file the previous one into the summary list. After the last
 * reveal, a further tap starts the Summarize coroutine, which replays every filed reward, marks
 * the chest empty and dispatches OnAnimationDoneSignal. DeleteRewards leaves the pools null, so
 * ClearRewards must run before the next SetRewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;

using DorlaVia.View;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using DorlaVia.View.Window.Behaviour;

using strange.extensions.signal.impl;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;

namespace Assets.Scripts.Graphic
{
    public class ChestRewardsDisplay : AWindowBehaviour
    {
        /// <summary>Prefab of RewardedCardController.</summary>
        public GameObject CardRewardDisplayPrefab;
        /// <summary>Prefab of CurrencyDisplay.</summary>
        public GameObject CurrencyRewardDisplayPrefab;
        /// <summary>Prefab of RewardedEquipmentController.</summary>
        public GameObject EquipmentRewardDisplayPrefab;
        /// <summary>Prefab of RewardVideoGiftCard.</summary>
        public GameObject GiftRewardDisplayPrefab;

        /// <summary>
        /// Optional video offer for after the last reveal. While it can be activated, the last
        /// reveal does not set allPreviewed, and a tap with no hidden rewards activates it.
        /// </summary>
        [Space(10f)]
        public OpenChestVideoReward OpenChestVideoReward;
        public Button ChestButton;
        public Animator ChestAnimator;
        /// <summary>
        /// Its OnChestOpened event ends the wait that the first tap starts, and then replays the
        /// tap.
        /// </summary>
        public ChestAnimationControllerScript ChestAnimationControll;
        /// <summary>
        /// Parent of rewards that were revealed and then filed for the summary. Revealed views are
        /// moved here while hidden.
        /// </summary>
        public RectTransform RewardContainerTransform;

        /// <summary>
        /// Parent of pooled reward views before they are revealed. The Prepare methods move views
        /// here, or instantiate them here, at local position zero.
        /// </summary>
        public RectTransform RewardPreviewContainerTransform;
        [Space(10f)]
        public Image ChestOpenedImage;
        public Image ChestClosedImage;

        [Header("Counter")]
        public GameObject CounterGameObject;
        public TextMeshProUGUI CounterText;

        /// <summary>
        /// Pooled gift card view. PrepareGiftReward reuses it for the next chest instead of
        /// creating another.
        /// </summary>
        private RewardVideoGiftCard _giftReward;
        /// <summary>
        /// Object delivered by the gift card's spawned signal. It is stored even when ignored, so
        /// OnHideView can destroy it.
        /// </summary>
        private GameObject _giftRewCoins;
        /// <summary>
        /// Reveal order built by SetRewards. AnimateOneReward and GetHiddenCardsCount scan it from
        /// the front.
        /// </summary>
        private GameObject[] _rewardsToDisplay;
        /// <summary>
        /// Revealed rewards in the order they were filed. Summarize replays them in this order.
        /// </summary>
        private List<GameObject> _rewardsToSummarize;
        /// <summary>
        /// The reward currently on screen. It is filed for the summary when the next reward is
        /// revealed or on the final tap.
        /// </summary>
        private GameObject previouslyDisplayedReward;
        private Coroutine _animateCoroutine;
        /// <summary>
        /// Set by the first tap, which only plays the open sound. Once it is true, taps reveal
        /// rewards.
        /// </summary>
        private bool _chestOpened;
        private Chest showedChest;
        /// <summary>
        /// When true, the next tap that is not spent on speeding up an animation starts the
        /// summary.
        /// </summary>
        private bool allPreviewed;
        /// <summary>
        /// Set when the final tap starts the summary. A gift spawned afterwards is then only
        /// stored, not filed and summarized a second time.
        /// </summary>
        private bool ignoreVideoSpawnedSignal;
        /// <summary>
        /// Gift card component of the most recently revealed reward. It is null when that reward is
        /// not a gift card.
        /// </summary>
        private RewardVideoGiftCard videoCard;
        /// <summary>
        /// Blocks every tap between the first tap and the chest-open animation event.
        /// </summary>
        private bool waitingForChestOpening;

        /// <summary>
        /// Seconds between consecutive cards shown by Summarize.
        /// </summary>
        public float SummarizationCardDelay = 0.5f;

        /// <summary>
        /// Upper bound on the animator speed that taps can reach during a reward animation.
        /// </summary>
        public float MaxSpeedUpAnimationSpeed = 10.0f;

        /// <summary>
        /// Besides blocking clicks, the setter also stops the button's target graphic from catching
        /// raycasts.
        /// </summary>
        public bool ChestInteractable { set
            {
                if(ChestButton != null) 
                {
                    ChestButton.interactable = value;
                    if (ChestButton.targetGraphic)
                    {
                        ChestButton.targetGraphic.raycastTarget = value;
                    }
                }
            }
        }

        /// <summary>
        /// Dispatched by Summarize when it shows the last filed reward, which marks the end of the
        /// reveal.
        /// </summary>
        private Signal _onAnimationDoneSignal = new Signal();
        public Signal OnAnimationDoneSignal
        {
            get { return _onAnimationDoneSignal; }
        }

        /// <summary>
        /// View pools. The Prepare methods grow them but never shrink them, and SetRewards hides
        /// any entries beyond the current reward count.
        /// </summary>
        private List<CurrencyDisplay> _currencyRewardsList = new List<CurrencyDisplay>();
        private List<RewardedCardController> _cardRewardsList = new List<RewardedCardController>();
        private List<RewardedEquipmentController> _equipmentRewardsList = new List<RewardedEquipmentController>();

        protected internal override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);
            
            if(ChestButton != null)
            {
                // Taps on the chest are ignored until ChestInteractable is set to true.
                ChestButton.interactable = false;
            }
            if (ChestButton != null)
            {
                // Added here and removed in OnHideView, so each show must be paired with a hide or
                // clicks are handled more than once.
                ChestButton.onClick.AddListener(OnChestClick);
            }

            if (ChestAnimationControll)
            {
                ChestAnimationControll.OnChestOpened.AddListener(OnChestAnimationOpened);
            }
        }

        protected internal override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);
            if (ChestButton != null)
            {
                ChestButton.onClick.RemoveListener(OnChestClick);
            }
            if (ChestAnimationControll)
            {
                ChestAnimationControll.OnChestOpened.RemoveListener(OnChestAnimationOpened);
            }

            // This object comes only from the gift card's spawned signal, so it is cleaned up here
            // when the window hides.
            if(_giftRewCoins)
            {
                Destroy(_giftRewCoins);
            }
        }

        protected override void OnDestroy()
        {
            DeleteRewards();
            base.OnDestroy();
        }

        /// <summary>
        /// Deletes all reward views.
        /// </summary>
        public void DeleteRewards()
        {
            // Each pool is destroyed and set to null. The Prepare methods read the pools' Count,
            // so ClearRewards must recreate the pools before SetRewards runs again.
            if (_cardRewardsList != null)
            {
                for (int i = 0; i < _cardRewardsList.Count; i++)
                {
                    Destroy(_cardRewardsList[i].gameObject);
                }

                _cardRewardsList = null;
            }

            if (_equipmentRewardsList != null)
            {
                for (int i = 0; i < _equipmentRewardsList.Count; i++)
                {
                    Destroy(_equipmentRewardsList[i].gameObject);
                }

                _equipmentRewardsList = null;
            }

            if (_currencyRewardsList != null)
            {
                for (int i = 0; i < _currencyRewardsList.Count; i++)
                {
                    Destroy(_currencyRewardsList[i].gameObject);
                }

                _currencyRewardsList = null;
            }

            if (_giftReward != null)
            {
                Destroy(_giftReward.gameObject);
                _giftReward = null;
            }

            if(RewardContainerTransform != null)
            {
                // Walks the children from the end. Destroy takes effect only at the end of the
                // frame, so childCount does not change during the loop.
                for(int i = RewardContainerTransform.childCount-1; i >= 0; i--)
                {
                    var child = RewardContainerTransform.GetChild(i);
                    if (child)
                    {
                        Destroy(child.gameObject);
                    }
                }
            }

            if(_rewardsToSummarize != null)
            {
                foreach(var go in _rewardsToSummarize)
                {
                    Destroy(go);
                }
            }

            if (videoCard)
            {
                Destroy(videoCard.gameObject);
            }
            
            // Replaced with an empty list so a later Summarize never iterates destroyed entries.
            _rewardsToSummarize = new List<GameObject>();
            _rewardsToDisplay = null;
        }

        /// <summary>
        /// Clears the rewards, but preserves views, in order to reanimate reopened chest.
        /// </summary>
        public void ClearRewards()
        {
            if (CounterGameObject != null)
            {
                // The counter is shown again for the next chest. SetRewards can switch it on but
                // never switches it off.
                CounterGameObject.SetActive(true);
            }
            if (OpenChestVideoReward)
            {
                OpenChestVideoReward.gameObject.SetActive(false);
            }      

            if (_cardRewardsList != null)
            {
                for (int i = 0; i < _cardRewardsList.Count; i++)
                {
                    Destroy(_cardRewardsList[i].gameObject);
                }
            }

            // The pools are replaced with empty lists, so the next SetRewards instantiates a fresh
            // view for every reward.
            _cardRewardsList = new List<RewardedCardController>();

            if (_equipmentRewardsList != null)
            {
                for (int i = 0; i < _equipmentRewardsList.Count; i++)
                {
                    Destroy(_equipmentRewardsList[i].gameObject);
                }
            }

            _equipmentRewardsList = new List<RewardedEquipmentController>();

            if (_currencyRewardsList != null)
            {
                for (int i = 0; i < _currencyRewardsList.Count; i++)
                {
                    Destroy(_currencyRewardsList[i].gameObject);
                }
            }
            
            _currencyRewardsList = new List<CurrencyDisplay>();

            if (_giftReward != null)
            {
                Destroy(_giftReward.gameObject);
                _giftReward = null;
            }

            if (RewardContainerTransform != null)
            {
                for (int i = RewardContainerTransform.childCount - 1; i >= 0; i--)
                {
                    var child = RewardContainerTransform.GetChild(i);
                    if (child)
                    {
                        Destroy(child.gameObject);
                    }
                }
            }

            if (videoCard)
            {
                Destroy(videoCard.gameObject);
            }

            _rewardsToDisplay = null;
            previouslyDisplayedReward = null;

            // Resetting these flags sends OnChestClick back to its first-tap path: the next tap
            // plays the open sound and waits for the chest animation.
            allPreviewed = false;
            ignoreVideoSpawnedSignal = false;
            _chestOpened = false;
            waitingForChestOpening = false;
        }

        /// <summary>
        /// Prepares currency rewards - moves them to preview container and creates new instances if there are less then <paramref name="currencyRewardAmount"/>
        /// </summary>
        /// <param name="currencyRewardAmount">Number of currency rewards needed.</param>
        /// <exception cref="System.Exception"></exception>
        private void PrepareCurrencyRewards(int currencyRewardAmount)
        {
            // Existing views are pulled back from wherever the previous reveal left them,
            // including RewardContainerTransform, and recentred.
            for (int i = 0; i < _currencyRewardsList.Count; i++)
            {
                var child = _currencyRewardsList[i].transform;
                child.SetParent(RewardPreviewContainerTransform, false);
                child.localPosition = Vector3.zero;
            }

            // Only grows the pool. If the pool is already larger than needed, the extra views stay
            // and SetRewards hides them.
            while (_currencyRewardsList.Count < currencyRewardAmount)
            {
                GameObject instance;
                instance = Instantiate(CurrencyRewardDisplayPrefab, RewardPreviewContainerTransform);
                instance.SetActive(false);

                var currDisp = instance.GetComponent<CurrencyDisplay>();
                if (currDisp != null)
                {
                    _currencyRewardsList.Add(currDisp);
                }
                else
                {
                    Debug.LogError("[CardRewardsDisplay] CurrencyRewardDisplayPrefab does not contain currencyDisplay");
                    // Throwing leaves the new instance in the preview container, and it is not
                    // added to the pool.
                    throw new Exception("[CardRewardsDisplay] CurrencyRewardDisplayPrefab does not contain currencyDisplay");
                }

                var rectTransform = instance.transform as RectTransform;
                if (rectTransform != null)
                {

                    rectTransform.localPosition = Vector3.zero;
                    // Moves the new view just in front of the current last child. For example,
                    // with 3 children the new one moves from index 2 to index 1, so whatever was
                    // last stays on top.
                    if (RewardPreviewContainerTransform.childCount > 1)
                    {
                        rectTransform.SetSiblingIndex(RewardPreviewContainerTransform.childCount - 2);

                    }
                }
            }
        }

        /// <summary>
        /// Prepares card rewards - moves them to preview container and creates new instances if there are less then <paramref name="cardRewardAmount"/>
        /// </summary>
        /// <param name="cardRewardAmount">Number of card rewards needed.</param>
        /// <exception cref="System.Exception"></exception>
        private void PrepareCardRewards(int cardRewardAmount)
        {
            for (int i = 0; i < _cardRewardsList.Count; i++)
            {
                var child = _cardRewardsList[i].transform;
                child.SetParent(RewardPreviewContainerTransform, false);
                child.localPosition = Vector3.zero;
            }

            while (_cardRewardsList.Count < cardRewardAmount)
            {
                GameObject instance = Instantiate(CardRewardDisplayPrefab, RewardPreviewContainerTransform);
                instance.SetActive(false);

                var cardCtrl = instance.GetComponent<RewardedCardController>();
                if (cardCtrl != null)
                {
                    _cardRewardsList.Add(cardCtrl);
                }
                else
                {
                    Debug.LogError("[CardRewardsDisplay] CardRewardDisplayPrefab does not contain RewardedCardController");
                    throw new Exception("[CardRewardsDisplay] CardRewardDisplayPrefab does not contain RewardedCardController");
                }

                var rectTransform = instance.transform as RectTransform;
                if (rectTransform != null)
                {

                    rectTransform.localPosition = Vector3.zero;
                    // Sets the sibling index to the card's pool position; for example, the third
                    // card created gets index 2. Cards therefore sit at the back of the container
                    // in pool order.
                    rectTransform.SetSiblingIndex(_cardRewardsList.Count - 1);
                }
            }
        }

        /// <summary>
        /// Prepares equipment rewards - moves them to preview container and creates new instances if there are less then <paramref name="equipmentRewardAmount"/>
        /// </summary>
        /// <param name="equipmentRewardAmount">Number of equipment rewards needed.</param>
        /// <exception cref="System.Exception"></exception>
        private void PrepareEquipmentRewards(int equipmentRewardAmount)
        {
            for (int i = 0; i < _equipmentRewardsList.Count; i++)
            {
                var child = _equipmentRewardsList[i].transform;
                child.SetParent(RewardPreviewContainerTransform, false);
                child.localPosition = Vector3.zero;
            }

            while (_equipmentRewardsList.Count < equipmentRewardAmount)
            {
                GameObject instance = Instantiate(EquipmentRewardDisplayPrefab, RewardPreviewContainerTransform);
                instance.SetActive(false);

                var eqCardCtrl = instance.GetComponent<RewardedEquipmentController>();
                if (eqCardCtrl != null)
                {
                    _equipmentRewardsList.Add(eqCardCtrl);
                }
                else
                {
                    throw new Exception("[CardRewardsDisplay] EquipmentRewardDisplayPrefab does not contain RewardedEquipmentController");
                }

                var rectTransform = instance.transform as RectTransform;
                if (rectTransform != null)
                {

                    rectTransform.localPosition = Vector3.zero;
                    // Uses the same index scheme as cards, so equipment and card views both claim
                    // the lowest sibling slots.
                    rectTransform.SetSiblingIndex(_equipmentRewardsList.Count - 1);
                }
            }
        }

        /// <summary>
        /// Moves video gift reward into preview container or creates, fills and attaches a new instance in if there isn't one
        /// </summary>
        /// <param name="giftRewardAmount">Amount of coins in the gift.</param>
        private void PrepareGiftReward(int giftRewardAmount)
        {
            // An existing gift view is reused even when giftRewardAmount is 0, because SetRewards
            // calls this whenever a gift view exists. Its coins are set to the new amount and it
            // starts hidden.
            if(_giftReward != null)
            {
                _giftReward.gameObject.SetActive(false);
                _giftReward.transform.SetParent(RewardPreviewContainerTransform, false);
                _giftReward.transform.localPosition = Vector3.zero;
                _giftReward.CurrencyDisplay.SetCurrency(CurrencyID.Coins, giftRewardAmount);
            }
            else
            {
                // A new gift view is created only for a positive amount and an assigned prefab.
                // SetRewards does not validate GiftRewardDisplayPrefab.
                if (giftRewardAmount > 0 && GiftRewardDisplayPrefab != null)
                {
                    GameObject instance = Instantiate(GiftRewardDisplayPrefab, RewardPreviewContainerTransform);
                    instance.SetActive(false);

                    var giftRewCtrl = instance.GetComponent<RewardVideoGiftCard>();
                    _giftReward = giftRewCtrl;
                    if(_giftReward.CurrencyDisplay)
                    {
                        _giftReward.CurrencyDisplay.SetCurrency(CurrencyID.Coins, giftRewardAmount);
                    }
                                        
                    var rectTransform = instance.transform as RectTransform;
                    if (rectTransform != null)
                    {
                        rectTransform.localPosition = Vector3.zero;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the chest and its opened and closed sprites.
        /// </summary>
        /// <param name="chest">The chest to show.</param>
        public void SetChest(Chest chest)
        {
            // chest is dereferenced, so it must not be null. SetRewards reads the stored chest for
            // the coin-doubling offer, so call this first or the offer is never enabled.
            showedChest = chest;
            SetChestSprites(chest.ChestOpenedIcon, chest.ChestClosedIcon);
        }

        private void SetChestSprites(Sprite openedChest, Sprite closedChest)
        {
            // A null sprite keeps the image's current sprite.
            if (ChestOpenedImage != null && openedChest != null)
            {
                ChestOpenedImage.sprite = openedChest;
            }
            if (ChestClosedImage != null && closedChest != null)
            {
                ChestClosedImage.sprite = closedChest;
            }
        }

        /// <summary>
        /// Prepares the reward views and returns the number of rewards to display.
        /// </summary>
        /// <param name="currencyRewards">Rewarded currencies.</param>
        /// <param name="cardRewards">Rewarded character cards.</param>
        /// <param name="hatRewards">Rewarded hat cards.</param>
        /// <param name="accessoryRewards">Rewarded accessory cards.</param>
        /// <param name="giftValue">Amount of coins in the video gift.</param>
        /// <exception cref="Exception"></exception>
        public int SetRewards(List<CurrencyAmount> currencyRewards, List<CharacterCardAmount> cardRewards, List<HatCardAmount> hatRewards, List<AccessoryCardAmount> accessoryRewards, int giftValue = 0)
        {
            // The prefab checks run before any state changes, so a throw leaves the previous
            // reveal untouched.
            if (CurrencyRewardDisplayPrefab == null)
            {
                throw new Exception("[CardRewardsDisplay] CurrRewardDisplayPrefab is null");
            }

            if (CardRewardDisplayPrefab == null)
            {
                throw new Exception("[CardRewardsDisplay] CardRewardDisplayPrefab is null");
            }

            if (EquipmentRewardDisplayPrefab == null)
            {
                throw new Exception("[CardRewardsDisplay] EquipmentRewardDisplayPrefab is null");
            }

            List<GameObject> rewards = new List<GameObject>();

            // Returns OnChestClick to its first-tap path for the new chest.
            _rewardsToDisplay = null;
            previouslyDisplayedReward = null;
            allPreviewed = false;
            ignoreVideoSpawnedSignal = false;
            _chestOpened = false;
            waitingForChestOpening = false;

            // Closes and refills the chest in the animator, drops any tap trigger queued from the
            // previous reveal, and fires Restart.
            ChestAnimator.SetBool("open", false);
            ChestAnimator.SetBool("empty", false);
            ChestAnimator.ResetTrigger("tap");
            ChestAnimator.SetTrigger("Restart");

            if (cardRewards != null)
            {
                PrepareCardRewards(cardRewards.Count);

                // OrderBy computes each element's random key once, so this shuffles the character
                // cards. Hats, accessories and currencies keep their given order.
                List<CharacterCardAmount> shuffledCardRewards = cardRewards.OrderBy(a => UnityEngine.Random.Range(0.0f, 1.0f)).ToList();

                //iterating through all created instances of CardDisplay
                for (var i = 0; i < _cardRewardsList.Count; i++)
                {
                    var cardCtrl = _cardRewardsList[i];

                    //all instances of CardDisplay, that can be assigned by rewarded cards have it assigned, rest is deactived
                    if (i < cardRewards.Count)
                    {
                        var cardAmmount = shuffledCardRewards[i];
                        cardCtrl.LinkCard(cardAmmount.CardID);
                        cardCtrl.SetNumOfRewardedCards(cardAmmount.Value);
                        cardCtrl.SetProgressBar();
                        cardCtrl.gameObject.SetActive(false);
                        rewards.Add(cardCtrl.gameObject);
                    }
                    else
                    {
                        cardCtrl.gameObject.SetActive(false);
                    }
                }
            }
            else //deactiving all CardDisplay instances, if there are no rewarded cards at all
            {
                for (var i = 0; i < _cardRewardsList.Count; i++)
                {
                    _cardRewardsList[i].gameObject.SetActive(false);
                }
            }

            // Equipment is filled only when both lists are non-null. If either list is null, the
            // existing equipment views are left as they are.
            if (hatRewards != null && accessoryRewards != null)
            {
                PrepareEquipmentRewards(hatRewards.Count + accessoryRewards.Count);

                //iterating through all created instances of CardDisplay
                for (var i = 0; i < _equipmentRewardsList.Count; i++)
                {
                    var cardCtrl = _equipmentRewardsList[i];

                    //all instances of CardDisplay, that can be assigned by rewarded cards have it assigned, rest is deactived
                    if (i < (hatRewards.Count + accessoryRewards.Count))
                    {
                        // Hats come first, then accessories, offset by the hat count. For example,
                        // with 2 hats and 3 accessories, i 0–1 read hats and i 2–4 read
                        // accessories[i - 2].
                        if (i < hatRewards.Count)
                        {
                            var hatCardAmount = hatRewards[i];
                            cardCtrl.LinkCard(hatCardAmount.CardID);
                            cardCtrl.SetNumOfRewardedCards(hatCardAmount.Value);
                            cardCtrl.SetProgressBar();
                        }
                        else
                        {
                            var accessoryCardAmount = accessoryRewards[i - hatRewards.Count];
                            cardCtrl.LinkCard(accessoryCardAmount.CardID);
                            cardCtrl.SetNumOfRewardedCards(accessoryCardAmount.Value);
                            cardCtrl.SetProgressBar();
                        }
                        rewards.Add(cardCtrl.gameObject);
                    }

                    // Every equipment view starts hidden, whether it is used or surplus.
                    cardCtrl.gameObject.SetActive(false);
                }
            }

            if (currencyRewards != null)
            {
                PrepareCurrencyRewards(currencyRewards.Count);                

                //iterating through all created instances of CardDisplay
                for (var i = 0; i < _currencyRewardsList.Count; i++)
                {
                    var currencyDisplay = _currencyRewardsList[i];

                    //all instances of CardDisplay, that can be assigned by rewarded cards have it assigned, rest is deactived
                    if (i < currencyRewards.Count)
                    {
                        currencyDisplay.SetCurrency(currencyRewards[i]);
                        currencyDisplay.gameObject.SetActive(false);
                        rewards.Add(currencyDisplay.gameObject);
                        // The coin-doubling video offer is enabled only for coins from a Wooden or
                        // Bronze chest, after all tutorials are played, and once
                        // MatchesPlayedTotal reaches NumMatchesBeforeShowDouble. For example, a
                        // threshold of 5 with 4 matches played leaves it off.
                        var videoReward = currencyDisplay.gameObject.GetComponent<AfterLevelVideoReward>();
                        if (videoReward)
                        {
                            bool premium = showedChest && currencyRewards[i].ID == CurrencyID.Coins && GlobalData.HintsData.SoftCheckAllTutorialsPlayed && (showedChest.ChestID == ChestID.Wooden || showedChest.ChestID == ChestID.Bronze);
                            bool meetsRequirements = premium && GlobalData.ApplicationDataLoaded.NumMatchesBeforeShowDouble <= GlobalData.StatsData.MatchesPlayedTotal;
                            if (meetsRequirements)
                            {
                                videoReward.CurrencyDisplay = currencyDisplay;
                                videoReward.ActivateIfReady(true);
                            }
                            else
                            {
                                // Otherwise auto-activation is turned off and the button is
                                // hidden, so a reused view does not keep a previous chest's offer.
                                videoReward.AutoActivateSelfAllowed = false;
                                if (videoReward.VideoButton)
                                {
                                    videoReward.VideoButton.gameObject.SetActive(false);
                                }
                            }
                        };
                    }
                    else
                    {
                        currencyDisplay.gameObject.SetActive(false);
                    }
                }
            }
            else //deactiving all currency instances, if there are no rewarded currencies at all
            {
                for (var i = 0; i < _currencyRewardsList.Count; i++)
                {
                    _currencyRewardsList[i].gameObject.SetActive(false);
                }
            }

            // Also runs when a gift view already exists, so a pooled gift is refreshed even when
            // giftValue is 0. It joins the reveal only if CanBeActivated.
            if(giftValue > 0 || _giftReward != null)
            {                
                PrepareGiftReward(giftValue);
                if (_giftReward != null && _giftReward.CanBeActivated())
                {
                    rewards.Add(_giftReward.gameObject);
                }
            }
            
            if(OpenChestVideoReward != null)
            {
                // Keeps the chest video offer above all reward views in draw order.
                OpenChestVideoReward.transform.SetAsLastSibling();
            }

            // The array order is the reveal order: cards, hats, accessories, currencies, gift.
            _rewardsToDisplay = rewards.ToArray();
            _rewardsToSummarize = new List<GameObject>();

            if (CounterGameObject != null)
            {
                // Shown when something is hidden. Hiding the counter is left to ClearRewards and
                // OnChestClick.
                if (GetHiddenCardsCount() > 0)
                {
                    CounterGameObject.SetActive(true);
                }
            }
            if (CounterText != null)
            {
                CounterText.text = GetHiddenCardsCount().ToString();
            }

            // This count includes the gift only when it passed CanBeActivated.
            return _rewardsToDisplay != null ? _rewardsToDisplay.Length : 0;
        }
        

        /// <summary>
        /// Shows the next hidden reward and returns the number of rewards still hidden.
        /// </summary>
        private int AnimateOneReward()
        {
            // No rewards means nothing to reveal, and 0 hidden is reported.
            if (_rewardsToDisplay == null || _rewardsToDisplay.Length == 0)
            {
                return 0;
            }

            int index = 0;
            for (; index < _rewardsToDisplay.Length; index++)
            {
                var reward = _rewardsToDisplay[index];
                //select next unnoveled reward
                if (!_rewardsToSummarize.Contains(reward) && !reward.activeSelf)
                {
                    // Filing the current reward first keeps only one reward visible. Its hidden
                    // view waits under RewardContainerTransform until Summarize shows it.
                    if (previouslyDisplayedReward)
                    {
                        previouslyDisplayedReward.SetActive(false);
                        previouslyDisplayedReward.transform.SetParent(RewardContainerTransform, false);
                        _rewardsToSummarize.Add(previouslyDisplayedReward);
                    }

                    reward.SetActive(true);
                    reward.transform.SetAsLastSibling();
                    previouslyDisplayedReward = reward;

                    // Only gift cards subscribe. When the gift spawns its reward object,
                    // OnVideoRewardSpawned files it and starts the summary.
                    videoCard = reward.GetComponent<RewardVideoGiftCard>();
                    if (videoCard != null)
                    {
                        videoCard.OnRewardCardSpawned.AddListener(OnVideoRewardSpawned);
                    }
                    break;
                }
            }

            // Counts the entries after the one just shown; for example, with 5 rewards and index 1
            // revealed, 3 remain. If no entry qualifies, index equals the length and the result is
            // -1.
            int numNotOpenedCards = _rewardsToDisplay.Length - index - 1;
            return numNotOpenedCards;
        }

        public int GetHiddenCardsCount()
        {
            // Counts from the first inactive, unfiled entry to the end of the array. For example, with 4
            // rewards where entry 0 is active and entry 1 is inactive, it returns 3.
            // _rewardsToDisplay is dereferenced, so SetRewards must have run.
            int index = 0;

            for (; index < _rewardsToDisplay.Length; index++)
            {
                var reward = _rewardsToDisplay[index];
                //select next unnoveled reward
                if (!_rewardsToSummarize.Contains(reward) && !reward.activeSelf)
                {
                    break;
                }
            }

            int numNotOpenedCards = _rewardsToDisplay.Length - index;
            return numNotOpenedCards;
        }

        private void OnChestAnimationOpened()
        {
            // Ends the wait started by the first tap, so the replayed tap is not dropped.
            waitingForChestOpening = false;
            StartCoroutine(OnChestAnimationOpenedDelayed());            
        }

        /// <summary>
        /// Handles the chest click one frame after the "chest open" animation has finished.
        /// </summary>
        private IEnumerator OnChestAnimationOpenedDelayed()
        {
            // Waiting one frame runs the replayed click outside the animation event callback.
            yield return null;
            OnChestClick();
        }

        private void OnVideoRewardSpawned(GameObject reward)
        {
            _giftRewCoins = reward;
            if(ignoreVideoSpawnedSignal)
            {
                return;
            }

            // The spawned gift object is filed last and the summary starts right away, without a
            // final tap.
            reward.transform.SetParent(RewardContainerTransform, false);
            reward.SetActive(false);

            _rewardsToSummarize.Add(reward);
            ChestInteractable = false;
            SummarizeCards();
        }
        /// <summary>
        /// Summarizing earneed rewards in a thunderstorm.
        /// </summary>
        private IEnumerator Summarize()
        {
            // Shows the filed rewards in order, with SummarizationCardDelay seconds between them.
            foreach (var reward in _rewardsToSummarize)
            {
                reward.SetActive(true);
                
                var anim = reward.GetComponent<Animator>();
                if (anim)
                {
                    anim.SetBool("summary", true);
                    // Taps may have raised the speed during the reveal, so the summary plays at
                    // normal speed.
                    anim.speed = 1.0f;
                }
                // On the last entry: marks the chest empty, signals that the reveal is done and
                // locks the chest.
                if (_rewardsToSummarize.IndexOf(reward) == _rewardsToSummarize.Count - 1)
                {
                    ChestAnimator.SetBool("empty", true);
                    _onAnimationDoneSignal.Dispatch();
                    ChestInteractable = false;
                    yield return null;
                }
                else
                {
                    yield return new WaitForSeconds(SummarizationCardDelay);
                }
            }
        }
                
        private void SummarizeCards()
        { 
            // The coroutine is looked up by its name, so the Summarize method must keep that name.
            StartCoroutine("Summarize");
        }

        private void OnChestClick()
        {
            // Taps between the first tap and the chest-open event are dropped.
            if(waitingForChestOpening)
            {
                return;
            }

            if (previouslyDisplayedReward)
            {
                var anim = previouslyDisplayedReward.GetComponent<Animator>();
                if(anim)
                {
                    var state = anim.GetCurrentAnimatorStateInfo(0);
                    // While the shown reward has not reached its Finished state, the tap is spent
                    // on speeding it up. For example, with a maximum of 10 and normalizedTime 0.5,
                    // the speed becomes 5.5. Lerp clamps at 1, so once the speed reaches the
                    // maximum the tap falls through.
                    if(!state.IsName("Finished") && anim.speed < MaxSpeedUpAnimationSpeed)
                    {
                        anim.speed = Mathf.Lerp(1.0f, MaxSpeedUpAnimationSpeed, state.normalizedTime);
                        return;
                    }
                }
            }

            // Final tap after everything was revealed: files the last reward and starts the
            // summary.
            if(allPreviewed && previouslyDisplayedReward)
            {
                previouslyDisplayedReward.transform.SetParent(RewardContainerTransform, false);
                previouslyDisplayedReward.SetActive(false);
                _rewardsToSummarize.Add(previouslyDisplayedReward);
                ChestInteractable = false;
                // Stops a gift spawned later from being filed and summarized a second time.
                ignoreVideoSpawnedSignal = true;
                SummarizeCards();
                return;
            }

            if (ChestAnimator != null)
            {
                // Open is set on every tap that gets this far, including the first one.
                ChestAnimator.SetBool("open", true);
            }

            int numHiddenRewards = GetHiddenCardsCount();
            if(numHiddenRewards > 0)
            {
                //start of playing chest open sound
                if(!_chestOpened) 
                {
                    _chestOpened = true;
                    SoundManager.PlaySFX(SoundModel.Instance.EffectChestOpened, false);
                    waitingForChestOpening = true;
                    return;
                }
                SoundManager.PlaySFX(SoundModel.Instance.RandomCardFlip, false);
                ChestAnimator.SetTrigger("tap");
                // Each later tap reveals one reward and updates the counter with the returned
                // number still hidden.
                numHiddenRewards = AnimateOneReward();
                if (CounterText != null)
                {
                    CounterText.text = numHiddenRewards.ToString();
                }
                if(numHiddenRewards == 0)
                {
                    // If the chest video offer can still be activated, allPreviewed stays false
                    // and the counter stays visible.
                    if (!OpenChestVideoReward || !OpenChestVideoReward.CanBeActivated())
                    {
                        if (CounterGameObject != null)
                        {
                            CounterGameObject.SetActive(false);
                        }
                        allPreviewed = true;
                    }
                }             
            }
            else
            {
                // Reached when nothing is hidden, for example for a chest with zero rewards. The
                // chest video offer is activated, taps are locked and allPreviewed is set.
                if (OpenChestVideoReward)
                {
                    OpenChestVideoReward.ActivateIfReady(true);
                }
                ChestInteractable = false;
                _chestOpened = false;
                if (CounterGameObject != null)
                {
                    CounterGameObject.SetActive(false);
                }

                allPreviewed = true;
            }
        }
    }
}

/*
 * Shows a chest's rewards and reveals them one at a time once the player taps the chest.
 * SetRewards fills pooled card and currency displays, applies the daily coin cap, may attach the
 * double-coins video, and records the reveal order in _rewardsToDisplay. A chest click then starts
 * AnimateRewards, which activates each entry with a sound and a delay; the skip button activates
 * all remaining entries at once. Both paths end in OnAnimationEnded, which clears the order and
 * dispatches OnAnimationDoneSignal. Button listeners exist only between OnShowView and OnHideView,
 * and the chest button starts disabled until ChestInteractable enables it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window.Behaviour;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Graphic
{
    public class CardRewardsDisplay : AWindowBehaviour
    {
        public GameObject CardRewardDisplayPrefab;
        public GameObject CurrencyRewardDisplayPrefab;
        public ChestRewardCard ChestRewardCard;
        public AfterLevelVideoReward AfterLevelVideoReward;
        public RectTransform RewardContainerTransform;

        public Button ChestButton;
        public Button SkipButton;
        public Animator ChestAnimator;
        
        /// <summary>
        /// Lets outside code enable the chest tap once rewards are set; Start disables the chest
        /// button so it can't be opened before then.
        /// </summary>
        public bool ChestInteractable { set { if (ChestButton != null) ChestButton.interactable = value; } }

        /// <summary>
        /// Real-time seconds between the chest click and the first reward reveal; the skip button
        /// also appears only after this wait.
        /// </summary>
        public float DelayDelayFromChestOpeninig = 0.5f;
        public float DelayBetweenRewards = 0.7f;

        /// <summary>
        /// Dispatched exactly once per reveal, by OnAnimationEnded, whether the reveal ran to the
        /// end or was skipped.
        /// </summary>
        Signal _onAnimationDoneSignal = new Signal();
        public Signal OnAnimationDoneSignal { get { return _onAnimationDoneSignal; } }
        
        /// <summary>
        /// Set by SetRewards when a coin reward is zeroed because the daily income cap is spent;
        /// OnShowView resets it each time the view opens.
        /// </summary>
        public bool CoinRevenueDisabled;

        public GameObject XPRewardCard;

        /// <summary>
        /// Destroyed in DeleteRewards together with the two pools below.
        /// </summary>
        List<CurrencyRewardCard> _currencyRewardCardList = new List<CurrencyRewardCard>();

        /// <summary>
        /// Pools of reward displays reused between SetRewards calls; they only grow, and entries
        /// beyond the current reward count stay hidden.
        /// </summary>
        private List<CurrencyDisplay> _currencyRewardsList = new List<CurrencyDisplay>();
        private List<RewardedCardController> _cardRewardsList = new List<RewardedCardController>();
        /// <summary>
        /// Reveal order for the current chest: chest card, then cards, then currencies, then XP.
        /// Null before SetRewards and after the reveal ends.
        /// </summary>
        private GameObject[] _rewardsToDisplay = null;

        /// <summary>
        /// Non-null only after a chest click; SkipAnimation does nothing until then.
        /// </summary>
        Coroutine _animateCoroutine;

        void Start()
        {
            if (SkipButton != null)
                SkipButton.gameObject.SetActive(false);
            if (ChestButton != null)
                ChestButton.interactable = false;
        }

        protected internal override void OnShowView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnShowView(viewBehaviour);
            if (ChestButton != null)
                ChestButton.onClick.AddListener(OnChestClick);
            if (SkipButton != null)
                SkipButton.onClick.AddListener(OnSkipClick);
            // A view reopened after a capped reward starts without the flag; SetRewards sets it
            // again if the cap still applies.
            CoinRevenueDisabled = false;
        }

        protected internal override void OnHideView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnHideView(viewBehaviour);
            if (ChestButton != null)
                ChestButton.onClick.RemoveListener(OnChestClick);
            if (SkipButton != null)
                SkipButton.onClick.RemoveListener(OnSkipClick);
        }

        /// <summary>
        /// Destroys the pooled displays together with this window.
        /// </summary>
        protected override void OnDestroy()
        {
            DeleteRewards();

            base.OnDestroy();
        }

        /// <summary>
        /// Destroys every pooled display and nulls the pools, unlike ClearRewards, which only hides
        /// them.
        /// </summary>
        public void DeleteRewards()
        {

            if (_cardRewardsList != null)
            {
                for (int i = 0; i < _cardRewardsList.Count; i++)
                {
                    Destroy(_cardRewardsList[i].gameObject);
                }
                _cardRewardsList = null;
            }

            if (_currencyRewardsList != null)
            {
                for (int i = 0; i < _currencyRewardsList.Count; i++)
                {
                    Destroy(_currencyRewardsList[i].gameObject);
                }
                _currencyRewardsList = null;

            }


            if (_currencyRewardCardList != null)
            {
                for (int i = 0; i < _currencyRewardCardList.Count; i++)
                {
                    Destroy(_currencyRewardCardList[i].gameObject);
                }
                _currencyRewardCardList = null;

            }

            if (XPRewardCard != null)
                XPRewardCard.SetActive(false);

            _rewardsToDisplay = null;

        }

        /// <summary>
        /// Hides all rewards but keeps the pooled objects so the next SetRewards can reuse them.
        /// </summary>
        public void ClearRewards()
        {
            ChestRewardCard.gameObject.SetActive(false);
            if (AfterLevelVideoReward)
                AfterLevelVideoReward.gameObject.SetActive(false);

            if (_cardRewardsList != null)
            {
                for (int i = 0; i < _cardRewardsList.Count; i++)
                {
                    _cardRewardsList[i].gameObject.SetActive(false);
                }
            }

            if (_currencyRewardsList != null)
            {
                for (int i = 0; i < _currencyRewardsList.Count; i++)
                {
                    _currencyRewardsList[i].gameObject.SetActive(false);
                }
            }

            if (XPRewardCard != null)
                XPRewardCard.SetActive(false);

            _rewardsToDisplay = null;

        }

        /// <summary>
        /// Puts every pooled currency display back under the container at its origin and hidden,
        /// then instantiates until the pool holds currencyRewardAmount entries. Returns true only
        /// if at least one was created; a larger existing pool is never shrunk.
        /// </summary>
        private bool PrepareCurrencyRewards(int currencyRewardAmount)
        {
            for (int i = 0; i < _currencyRewardsList.Count; i++)
            {
                var rewardTr = _currencyRewardsList[i].transform;
                rewardTr.SetParent(RewardContainerTransform, false);
                rewardTr.localPosition = Vector3.zero;
                rewardTr.gameObject.SetActive(false);
            }

            bool newAdded = false;
            while (_currencyRewardsList.Count < currencyRewardAmount)
            {
                GameObject rewardObj = Instantiate(CurrencyRewardDisplayPrefab, RewardContainerTransform);
                rewardObj.SetActive(false);
                CurrencyDisplay currencyDisplay = rewardObj.GetComponent<CurrencyDisplay>();
                if (currencyDisplay != null)
                {
                    _currencyRewardsList.Add(currencyDisplay);
                }
                else
                {
                    Debug.LogError("[CardRewardsDisplay] CurrencyRewardDisplayPrefab does not contain currencyDisplay");
                    // A prefab without CurrencyDisplay stops SetRewards, since the display could
                    // not show a value.
                    throw new Exception("[CardRewardsDisplay] CurrencyRewardDisplayPrefab does not contain currencyDisplay");
                }

                newAdded = true;
            }
            return newAdded;
        }

        /// <summary>
        /// Same pooling as PrepareCurrencyRewards, for card rewards and RewardedCardController.
        /// </summary>
        private bool PrepareCardRewards(int cardRewardAmount)
        {
            for (int i = 0; i < _cardRewardsList.Count; i++)
            {
                var rewardTr = _cardRewardsList[i].transform;
                rewardTr.SetParent(RewardContainerTransform, false);
                rewardTr.localPosition = Vector3.zero;
                rewardTr.gameObject.SetActive(false);
            }

            bool newAdded = false;
            while (_cardRewardsList.Count < cardRewardAmount)
            {
                GameObject rewardObj = Instantiate(CardRewardDisplayPrefab, RewardContainerTransform);
                rewardObj.SetActive(false);
                RewardedCardController cardDisplay = rewardObj.GetComponent<RewardedCardController>();
                if (cardDisplay != null)
                {
                    _cardRewardsList.Add(cardDisplay);
                }
                else
                {
                    Debug.LogError("[CardRewardsDisplay] CardRewardDisplayPrefab does not contain RewardedCardController");
                    throw new Exception("[CardRewardsDisplay] CardRewardDisplayPrefab does not contain RewardedCardController");
                }

                newAdded = true;
            }
            return newAdded;
        }

        /// <summary>
        /// Sets sibling order to chest card, card rewards, currency rewards, XP card; the
        /// AfterLevelVideoReward is moved to the front last, so it ends up before the chest card.
        /// </summary>
        private void ReorderCards()
        {
            if (ChestRewardCard)
                ChestRewardCard.transform.SetAsFirstSibling();

            for (int i = 0; i < _cardRewardsList.Count; i++)
            {
                _cardRewardsList[i].transform.SetAsLastSibling();
            }
            for (int i = 0; i < _currencyRewardsList.Count; i++)
            {
                _currencyRewardsList[i].transform.SetAsLastSibling();
            }
            if (XPRewardCard != null)
                XPRewardCard.transform.SetAsLastSibling();

            if (AfterLevelVideoReward)
                AfterLevelVideoReward.transform.SetAsFirstSibling();
        }

        /// <summary>
        /// dailyLimit true makes the card show that the daily coin cap was hit; false clears it.
        /// </summary>
        public void SetDailyLimit(CurrencyRewardCard rewardDisplayObj, bool dailyLimit = true) { rewardDisplayObj.SetupDailyLimit(dailyLimit); }


        /// <summary>
        /// Resets the chest to closed, fills displays for the given rewards and stores their reveal
        /// order. Returns the number of slots, e.g. chest + 2 currencies + 3 cards + 50 XP gives 1
        /// + 2 + 3 + 1 = 7, with the chest at index 0, cards at 1 to 3, currencies at 4 and 5 and
        /// XP at 6. Must be called before the chest is clicked.
        /// </summary>
        public int SetRewards(List<CurrencyAmount> currencyRewards, List<Objects.LeveledCards.CharacterCardAmount> cardRewards, int xp, Chest chest, bool chestAvailable)
        {

            if (CurrencyRewardDisplayPrefab == null)
            {
                Debug.LogError("[CardRewardsDisplay] CardRewardDisplayPrefab is null");
                throw new Exception("[CardRewardsDisplay] CurrencyRewardDisplayPrefab is null");
            }
            if (CardRewardDisplayPrefab == null)
            {
                Debug.LogError("[CardRewardsDisplay] CardRewardDisplayPrefab is null");
                throw new Exception("[CardRewardsDisplay] CardRewardDisplayPrefab is null");
            }

            // Closes the chest and restarts its animation so a previous opening does not carry
            // over.
            ChestAnimator.SetBool("open", false);
            ChestAnimator.SetTrigger("Restart");

            bool newAdded = false;

            // The slot count must match the entries written below, in the same cases, so that
            // every index is filled before the reveal.
            int rewardsCount = 0;
            if (chest != null)
                rewardsCount++;
            if (currencyRewards != null)
                rewardsCount += currencyRewards.Count;
            if (cardRewards != null)
                rewardsCount += cardRewards.Count;
            if (xp > 0)
                rewardsCount++;

            _rewardsToDisplay = new GameObject[rewardsCount];
            int displayIndex = 0;

            if (ChestRewardCard != null)
            {
                ChestRewardCard.gameObject.SetActive(false);
                if (chest != null)
                {
                    ChestRewardCard.Setup(chestAvailable, chest);
                    _rewardsToDisplay[displayIndex] = ChestRewardCard.gameObject;
                    displayIndex++;
                }
            }

            if (XPRewardCard != null)
                XPRewardCard.SetActive(false);


            if (cardRewards != null)
            {
                newAdded = PrepareCardRewards(cardRewards.Count);

                // Iterates the whole pool; only the first cardRewards.Count entries are filled and
                // queued, the rest stay hidden from PrepareCardRewards.
                for (int i = 0; i < _cardRewardsList.Count; i++)
                {
                    RewardedCardController rewardedCard = _cardRewardsList[i];
                    if (i < cardRewards.Count)
                    {
                        var cardsForChest = cardRewards[i];
                        rewardedCard.LinkCard(cardsForChest.CardID);
                        rewardedCard.SetNumOfRewardedCards(cardsForChest.Value);
                        rewardedCard.SetProgressBar();
                        _rewardsToDisplay[displayIndex] = rewardedCard.gameObject;
                        displayIndex++;
                    }
                }
            }

            

            if (currencyRewards != null)
            {
                // Placed before the OR so the currency pool is always prepared, even when cards
                // already added objects.
                newAdded = PrepareCurrencyRewards(currencyRewards.Count) || newAdded;

                for (int i = 0; i < _currencyRewardsList.Count; i++)
                {
                    CurrencyDisplay currency = _currencyRewardsList[i];
                    if (i < currencyRewards.Count)
                    {
                        // Non-coin rewards always pass; coins pass while the remaining daily
                        // income is zero or more. A passing reward's value is added to the daily
                        // income, so later coin rewards in the same list see the updated
                        // remainder.
                        if (PlayfabManager.Instance.GetRemainingDailyIncome() >= 0 || currencyRewards[i].ID != CurrencyID.Coins)
                        {
                            currency.SetCurrency(currencyRewards[i]);
                            SetDailyLimit(currency.gameObject.GetComponent<CurrencyRewardCard>(), false);
                            PlayfabManager.Instance.AddDailyIncome((int)currencyRewards[i].Value);
                        }
                        else
                        {
                            // Writes zero into the caller's CurrencyAmount (a class, since its
                            // property is assigned through the list indexer), so the caller sees
                            // that no coins were granted.
                            currencyRewards[i].Value = 0;
                            CoinRevenueDisabled = true;
                            SetDailyLimit(currency.gameObject.GetComponent<CurrencyRewardCard>(), true);
                        }
                        _rewardsToDisplay[displayIndex] = currency.gameObject;

                        // Searches inactive children too, because reward displays are kept hidden
                        // until revealed.
                        var videoReward = currency.gameObject.GetComponentInChildren<AfterLevelVideoReward>(true);

                        if (videoReward)
                        {
                            // The double-coins video is offered only for coins, while daily income
                            // is still strictly positive, after all tutorials are played and once
                            // total matches reach the configured threshold.
                            if (currencyRewards[i].ID == CurrencyID.Coins
                                && PlayfabManager.Instance.GetRemainingDailyIncome() > 0
                                && GlobalData.HintsData.SoftCheckAllTutorialsPlayed
                                && GlobalData.ApplicationDataLoaded.NumMatchesBeforeShowDouble <= GlobalData.StatsData.MatchesPlayedTotal)
                            {
                                videoReward.CurrencyDisplay = currency;
                                videoReward.ActivateIfReady(true);
                                videoReward.hide = false;
                            }
                            else
                            {
                                // hide stays true so the video reward remains off unless these
                                // conditions are met on a later SetRewards.
                                videoReward.hide = true;// to override such behavior unless conditions are fulfilled.
                                videoReward.gameObject.SetActive(false);
                            }
                        }
                        displayIndex++;
                    }
                }
            }
            if (XPRewardCard != null)
            {
                CurrencyDisplay cd = XPRewardCard.GetComponent<CurrencyDisplay>();
                if (cd != null)
                {
                    // The XP value is written even when xp is 0, but the card joins the reveal
                    // only when xp is positive.
                    cd.SetCurrency((long)xp);
                }
                else
                {
                    Debug.LogError("XPRewardCard is missing CurrencyDisplay component");
                }
                if (xp > 0)
                {
                    _rewardsToDisplay[displayIndex] = XPRewardCard;
                    displayIndex++;
                }
            }
            else
            {
                Debug.LogError("Missing reference to XPRewardCard");
            }

            ReorderCards();


            // _rewardsToDisplay was just allocated, so this always returns rewardsCount.
            return _rewardsToDisplay != null ? _rewardsToDisplay.Length : 0;
        }

        /// <summary>
        /// Activates every reward still hidden, shows the video reward if it isn't active, and ends
        /// the reveal at once. Has no effect before the chest was clicked.
        /// </summary>
        public void SkipAnimation()
        {
            if (SkipButton != null)
                SkipButton.gameObject.SetActive(false);
            if (_animateCoroutine != null)
            {
                StopCoroutine(_animateCoroutine);

                for (int i = 0; i < _rewardsToDisplay.Length; i++)
                {
                    GameObject cardObj = _rewardsToDisplay[i];
                    if (!cardObj.activeSelf)
                        cardObj.SetActive(true);
                }
                if (AfterLevelVideoReward && !AfterLevelVideoReward.gameObject.activeSelf)
                {
                    AfterLevelVideoReward.ActivateIfReady(true);
                }

                OnAnimationEnded();
            }
            
        }

        /// <summary>
        /// With nothing to show, the end signal fires at once. Otherwise, after the opening delay,
        /// each reward is activated with a flip sound and DelayBetweenRewards apart, e.g. 7 rewards
        /// with defaults take 0.5 + 7 × 0.7 = 5.4 s, plus 0.7 s if the video reward can be
        /// activated. Real-time waits keep the reveal going when Time.timeScale is 0.
        /// </summary>
        private IEnumerator AnimateRewards()
        {
            if (_rewardsToDisplay == null || _rewardsToDisplay.Length == 0)
            {
                OnAnimationEnded();
                yield break;

            }
            yield return new WaitForSecondsRealtime(DelayDelayFromChestOpeninig);
            if (SkipButton != null)
                SkipButton.gameObject.SetActive(true);
            
            for (int i = 0; i < _rewardsToDisplay.Length; i++)
            {
                SoundManager.PlaySFX(SoundModel.Instance.EffectCardFlip3);
                GameObject cardObj = _rewardsToDisplay[i];
                cardObj.SetActive(true);
                yield return new WaitForSecondsRealtime(DelayBetweenRewards);
            }
            if (AfterLevelVideoReward && AfterLevelVideoReward.CanBeActivated())
            {
                SoundManager.PlaySFX(SoundModel.Instance.EffectCardFlip3);
                AfterLevelVideoReward.ActivateIfReady(true);
                yield return new WaitForSecondsRealtime(DelayBetweenRewards);
            }
            if (SkipButton != null)
                SkipButton.gameObject.SetActive(false);
            OnAnimationEnded();
        }

        void OnAnimationEnded()
        {
            // Clearing the order before dispatching leaves no pending reveal for signal listeners.
            _rewardsToDisplay = null;
            OnAnimationDoneSignal.Dispatch();
        }

        /// <summary>
        /// The chest button is disabled so a second tap can't start another reveal; the reveal
        /// starts even without a ChestAnimator.
        /// </summary>
        void OnChestClick()
        {

            if (ChestAnimator != null)
            {
                SoundManager.PlaySFX(SoundModel.Instance.CoinsBag);
                ChestAnimator.SetBool("open", true);
                if (ChestButton != null)
                    ChestButton.interactable = false;
            }

            _animateCoroutine = StartCoroutine(AnimateRewards());

        }

        void OnSkipClick()
        {
            SkipAnimation();
        }

    }
  }

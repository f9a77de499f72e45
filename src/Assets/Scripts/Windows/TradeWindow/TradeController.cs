/*
 * Trades a card in for a randomly chosen card of a higher rarity, for any card family that fits
 * the generic constraints. The constructor caches the card being traded. RollCard picks the reward
 * and price, or sets NoAvailableCards. InstantiateScrollingCards builds a reel of 16 cards, and
 * PopulateScrollingCards fills it with shuffled filler and puts the reward in slot 3.
 * ExecuteTradeOnServer or ExecuteTrade10OnServer sends the trade, and the reply is passed on to
 * the constructor's callback. ClaimSelectedCard grants the reward locally and on the server. Calls
 * must come in this order: RollCard before PopulateScrollingCards, which reads _selectedCard, and
 * InstantiateScrollingCards before it too. PopulateScrollingCards also sets _selectedCardID, which
 * LinkClaimCard and ClaimSelectedCard need.
 */
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using Assets.Scripts.Utils.Firebase;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Windows.TradeWindow
{
    public class TradeController<TID, TDef, TData, TCard, TRewCtrl, TCardAmount> : ITradeController
            where TDef : ABaseCardDefinition<TID, TDef>, ICardDef
            where TData : ABaseCardData<TID, TData>, ICardData, new()
            where TCard : ABaseCard<TID, TDef, TData, TCard>, ICard<TID>, new()
            where TRewCtrl : MonoBehaviour, ICardLinkable<TID>, IRewardedCardHideDetails, IHasCardProgressBar, ISetNumOfRewardedCards
            where TCardAmount : BaseCardAmount<TID>, new()
    {
        /// <summary>
        /// Original cards at or below this rarity may jump two tiers, and reels at or below it
        /// borrow filler from one tier higher.
        /// </summary>
        private const RarityTag MaxRarityToRollForExtraHighRarity = RarityTag.Rare;
        /// <summary>
        /// A percentage, compared against a roll of 1 to 100, so a value of 1 means roughly one
        /// roll in a hundred.
        /// </summary>
        private const int ChanceToRollExtraHighRarity = 1;

        private TID _originalCardID;
        private TCard _originalCard;
        /// <summary>
        /// Stays default(TID) until PopulateScrollingCards copies it from _selectedCard.
        /// </summary>
        private TID _selectedCardID;
        private TCard _selectedCard;

        private List<TRewCtrl> _scrollingCards;
        private TRewCtrl _selectedScrollingCard;
        System.Action<ExecuteCloudScriptResult> _callbackOnTradeInResponse;

        public GameObject RewardCardPrefab { get; set; }
        public bool NoAvailableCards { get; private set; }
        public long Price { get; private set; }
        /// <summary>
        /// Reads and writes the owned count directly on the cached original card object.
        /// </summary>
        public int NumOfCardsOwned { get { return _originalCard.Data.NumOfCardsOwned; } set { _originalCard.Data.NumOfCardsOwned = value; } }
        /// <summary>
        /// Copies needed for a trade, looked up from the original card's rarity.
        /// </summary>
        public int NumOfCardsRequired { get { return CardUpgradeConstants.GetTradeCardPrice(this.GetOriginalRarity()); } }

        public TradeController(TID cardID, GameObject rewardCardPrefab, Action<ExecuteCloudScriptResult> callbackOnTradeInResponse)
        {
            _originalCardID = cardID;
            _originalCard = this.GetCachedCard(cardID);
            this.RewardCardPrefab = rewardCardPrefab;
            _callbackOnTradeInResponse = callbackOnTradeInResponse;
        }

        public string GetSelectedCardName()
        {
            return _selectedCard.Definition.GetLocalizedName();
        }

        public void RollCard()
        {
            TID selectedCardID = this.SelectCard(_originalCard.Definition.Rarity);
            // default(TID) is SelectCard's marker for an empty candidate list; _selectedCard and
            // Price are then left as they were.
            if (selectedCardID.Equals(default(TID)))
            {
                this.NoAvailableCards = true;
            }
            else
            {
                _selectedCard = this.GetCachedCard(selectedCardID);
                // The price depends on the original card's rarity, not on the rolled one.
                Price = CardUpgradeConstants.GetTradePrice(_originalCard.Definition.Rarity);
            }
        }

        public void LinkOrigCard(GameObject card)
        {
            TRewCtrl rewardCardClaimCtrl = card.GetComponent<TRewCtrl>();
            rewardCardClaimCtrl.LinkCard(_originalCardID);
            rewardCardClaimCtrl.HideDetails();
            rewardCardClaimCtrl.DisableAnimator();
        }

        public void LinkClaimCard(GameObject card, int amount)
        {
            TRewCtrl rewardCardClaimCtrl = card.GetComponent<TRewCtrl>();
            // Relies on _selectedCardID, which is assigned only in PopulateScrollingCards.
            rewardCardClaimCtrl.LinkCard(_selectedCardID);
            rewardCardClaimCtrl.SetProgressBar();
            rewardCardClaimCtrl.SetNumOfRewardedCards(amount);
            rewardCardClaimCtrl.DisableAnimator();
        }

        public void InstantiateScrollingCards(Transform parent, Vector2 size, float scale)
        {
            _scrollingCards = new List<TRewCtrl>();
            // The reel size is fixed at 16; PopulateScrollingCards' split for more than 8 cards
            // and the reward slot at index 3 depend on it.
            for (int i = 0; i < 16; ++i)
            {
                GameObject scrollingCard = GameObject.Instantiate(this.RewardCardPrefab, parent, false);
                TRewCtrl scrollingCardCtrl = scrollingCard.GetComponent<TRewCtrl>();
                scrollingCardCtrl.DisableAnimator();

                RectTransform scrollingCardTransform = scrollingCard.GetComponent<RectTransform>();
                scrollingCardTransform.sizeDelta = size;
                scrollingCardTransform.localScale = scale * Vector3.one;

                _scrollingCards.Add(scrollingCardCtrl);
            }
        }

        public void PopulateScrollingCards()
        {
            // This is a separate roll from the one in RollCard, so the filler rarity can differ
            // from the reward's rarity.
            RarityTag randRarity = SelectRarity(this.GetOriginalRarity());
            List<TDef> possibleCards = LeveledCardPresets.Instance.GetUnlockedCardsAtRarity<TID, TDef, TData, TCard>(randRarity);
            if (randRarity <= MaxRarityToRollForExtraHighRarity)
            {
                // if low rarities, scroll through cards of a wider rarity range to add extra suspense
                possibleCards.AddRange(LeveledCardPresets.Instance.GetUnlockedCardsAtRarity<TID, TDef, TData, TCard>(randRarity + 1));
            }
            // If no unlocked cards exist at either rarity, the reward itself becomes the only
            // filler, so every slot shows it and the modulo below never divides by zero.
            if (possibleCards.Count == 0)
            {
                possibleCards.Add(_selectedCard.Definition);
            }
            // Shuffle the filler list in place.
            for (int i = possibleCards.Count - 1; i > 0; --i)
            {
                // Fisher-Yates step: the int Random.Range excludes its maximum, so j runs from 0
                // to i inclusive and every order is equally likely.
                int j = Random.Range(0, i + 1);
                TDef tmp = possibleCards[i];
                possibleCards[i] = possibleCards[j];
                possibleCards[j] = tmp;
            }

            // With 16 cards the first 12 take filler cards 0 to 11 and the last 4 restart at
            // filler 0, so the filler order repeats. An empty filler list falls back to the
            // awarded card.
            if (_scrollingCards.Count > 8)
            {
                int halfPlayerCards = 4;
                // With 16 cards this is 16 - 4 = 12.
                int numOfFirstPart = _scrollingCards.Count - halfPlayerCards;
                for (int i = 0; i < numOfFirstPart; ++i)
                {
                    TRewCtrl scrollingCardCtrl = _scrollingCards[i];
                    scrollingCardCtrl.LinkCard(possibleCards[i % possibleCards.Count].ID);
                    scrollingCardCtrl.HideDetails();
                }
                for (int i = numOfFirstPart; i < _scrollingCards.Count; ++i)
                {
                    TRewCtrl scrollingCardCtrl = _scrollingCards[i];
                    scrollingCardCtrl.LinkCard(possibleCards[(i - numOfFirstPart) % possibleCards.Count].ID);
                    scrollingCardCtrl.HideDetails();
                }
            }
            else
            {
                for (int i = 0; i < _scrollingCards.Count; ++i)
                {
                    TRewCtrl scrollingCardCtrl = _scrollingCards[i];
                    scrollingCardCtrl.LinkCard(possibleCards[i % possibleCards.Count].ID);
                    scrollingCardCtrl.HideDetails();
                }
            }

            // Slot 3 is overwritten with the reward after filling. This needs at least 4 reel
            // cards and a rolled _selectedCard; after a roll that set NoAvailableCards,
            // _selectedCard is still unset.
            _selectedScrollingCard = _scrollingCards[3];
            _selectedCardID = _selectedCard.ID;
            _selectedScrollingCard.LinkCard(_selectedCard.ID);
            _selectedScrollingCard.HideDetails();
        }

        public void ExecuteTradeOnServer()
        {
            FirebaseManager.LogCardTrade(_originalCard.StringID, _originalCard.Data.Level);
            // Both trade calls route the reply through TradeInResponse to the constructor's
            // callback.
            PlayfabManager.Instance.TradeInCardOnServer(_originalCard, TradeInResponse);
        }

        public void ExecuteTrade10OnServer()
        {
            FirebaseManager.LogCardTrade(_originalCard.StringID, _originalCard.Data.Level);
            PlayfabManager.Instance.TradeIn10CardOnServer(_originalCard, TradeInResponse);
        }

        private void TradeInResponse(ExecuteCloudScriptResult result)
        {
            // Every branch hands the same result to the callback; the error and log checks only
            // end the method early, so the callback must inspect Error and Logs itself.
            if (result.Error is object)
            {
                _callbackOnTradeInResponse.Invoke(result);
                return;
            }

            if (result.Logs != null && result.Logs.Count > 0)
            {
                foreach (LogStatement log in result.Logs)
                {
                    if (log.Level == "Error")
                    {
                        _callbackOnTradeInResponse.Invoke(result);
                        return;
                    }
                }
            }

            _callbackOnTradeInResponse.Invoke(result);
        }

        public void ClaimSelectedCard(int amount)
        {
            TCardAmount selectedCardAmount = new TCardAmount()
            { CardID = _selectedCardID, Value = amount };
            List<TCardAmount> selectedCardAmounts = new List<TCardAmount>() { selectedCardAmount };
            ABaseCard<TID, TDef, TData, TCard>.UnlockAndAddCards<TCardAmount>(selectedCardAmounts);
            PlayfabManager.Instance.AddCard<TID, TCardAmount>(selectedCardAmounts);
        }

        public RarityTag GetOriginalRarity()
        {
            return _originalCard.Definition.Rarity;
        }

        public bool IsReadyToTrade()
        {
            return CardUpgradeConstants.IsReadyToTrade(_originalCard);
        }

        public bool IsReadyToTrade10()
        {
            return CardUpgradeConstants.IsReadyToTrade10(_originalCard);
        }

        private TID SelectCard(RarityTag origRarity)
        {
            RarityTag selectedRarity = this.SelectRarity(origRarity);
            List<TDef> candidates = LeveledCardPresets.Instance.GetUnlockedCardsAtRarity<TID, TDef, TData, TCard>(selectedRarity);
            // A null or empty list returns default(TID), which RollCard reads as no available
            // cards.
            if (candidates is null || candidates.Count < 1)
            {
                return default;
            }
            // The int overload excludes its upper bound, so indices run from 0 to Count - 1.
            return candidates[Random.Range(0, candidates.Count)].ID;
        }

        private RarityTag SelectRarity(RarityTag origRarity)
        {
            if (origRarity <= MaxRarityToRollForExtraHighRarity)
            {
                // small chance to roll extra high rarity if original card was of low rarity
                int randPercentage = Random.Range(1, 101);
                bool isSupposedToRollExtraHighRarity = randPercentage <= ChanceToRollExtraHighRarity;
                if (isSupposedToRollExtraHighRarity)
                {
                    // Enum arithmetic is not clamped, so this is the original tier's numeric value
                    // plus two.
                    return origRarity + 2;
                }
            }
            return origRarity + 1;
        }

        private TCard GetCachedCard(TID cardID)
        {
            return ABaseCard<TID, TDef, TData, TCard>.GetCachedCard(cardID);
        }
    }

}

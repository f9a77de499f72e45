/*
 * Contract for a card trade: link the card given up and the card claimed with an amount, check
 * readiness for a normal or Trade10 trade, run either on the server, and build and fill a set of
 * scrolling cards under a given parent at a given size and scale. It also reports the price, the
 * owned and required card counts, the original card's rarity and whether any cards are available.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Utils.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Windows.TradeWindow
{

  public interface ITradeController
  {
    bool NoAvailableCards { get; }
    long Price { get; }

    GameObject RewardCardPrefab { get; set; }

    void RollCard();
    void LinkOrigCard(GameObject card);
    void LinkClaimCard(GameObject card, int amount);
    bool IsReadyToTrade();
    bool IsReadyToTrade10();
    RarityTag GetOriginalRarity();
    void InstantiateScrollingCards(Transform parent, Vector2 size, float scale);
    void PopulateScrollingCards();
    int NumOfCardsOwned { get; set; }
    int NumOfCardsRequired { get; }
    string GetSelectedCardName();
    void ExecuteTradeOnServer();
    void ExecuteTrade10OnServer();
    void ClaimSelectedCard(int amount);
  }

}

/*
 * Renders one clan member's card donation request as a list row and forwards donate clicks to the
 * parent donations window. SetData stores the requester's profile and the parent controller, fills
 * the name and flag, then calls UpdateDonation, which can also be called alone to refresh the
 * counts. UpdateDonation works out how many cards the local player can still give (_leftNumToAll)
 * and uses that number to enable Donate, show DonateAll and label both. Button listeners are
 * attached in OnEnable and removed in OnDisable, and clicks pass the request's user ID to the
 * parent, so SetData must run before a click.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Playfab.Data;
using I2.Loc;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.ClientModels;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanCardDonationEntryDisplay : MonoBehaviour
    {
        public TextMeshProUGUI TextPlayerName;
        public TextMeshProUGUI OwningCard;
        public TextMeshProUGUI DonateAllNum;
        public TextMeshProUGUI CardCounter;
        public TextMeshProUGUI DonateText;
        public TextMeshProUGUI DonateNumText;
        public TextMeshProUGUI CardName;

        public Localize CardRarity;
        public Image ProgressBar;
        public Image Avatar;
        public FlagDisplayMember FlagDisplay;
        public GameObject OwnDonationGO;
        public GameObject OtherDonationGO;
        public Button Donate;
        public Button DonateAll;

        public Color readyDonateColor;
        public Color notReadyDonateColor;

        internal ClanCardDonation Data;
        private PlayerProfileModel _user;
        private ClanDonationsWindowController _parentController;
        private int _leftNumToAll;
        private CharacterCardID _card;
        private bool _timerListenerRegistered;

        /// <summary>
        /// True when the request belongs to the local PlayFab player; it picks which of the own or
        /// other panels is shown.
        /// </summary>
        public bool IsLocalDonation => Data != null && Data.UserID == PlayfabManager.Instance.PlayfabId;

        public void OnEnable()
        {
            if (Donate)
                Donate.onClick.AddListener(DonationEnter);

            if (DonateAll)
                DonateAll.onClick.AddListener(DonationAllEnter);
        }

        public void OnDisable()
        {
            if (Donate)
                Donate.onClick.RemoveListener(DonationEnter);

            if (DonateAll)
                DonateAll.onClick.RemoveListener(DonationAllEnter);
        }

        public void SetData(ClanCardDonation donation, PlayerProfileModel user, ClanDonationsWindowController parentController)
        {
            _parentController = parentController;
            _user = user;
            if (user != null)
            {
                if (TextPlayerName)
                    TextPlayerName.text = user.DisplayName;

                // Only the first location is used, and the count check keeps an empty list from
                // throwing.
                if (FlagDisplay && _user.Locations.Count >= 1)
                    FlagDisplay.SetFlag(_user.Locations[0].CountryCode.ToString());
            }
            UpdateDonation(donation);
        }

        public void UpdateDonation(ClanCardDonation donation)
        {
            Data = donation;
            if (donation != null)
            {
                _card = CardIDUtils.ToEnum(donation.CardID);

                var card = CharacterCard.GetCachedCard(_card);

                // Capped by both the cards still requested and the cards owned, then floored at
                // zero: with Requested 10, Donated 7 and 5 owned this is min(3, 5) = 3, and if
                // Donated ever exceeds Requested the result is 0.
                _leftNumToAll = Mathf.Max(0, Mathf.Min(donation.Requested - donation.Donated, card.Data.NumOfCardsOwned));

                if (OwningCard)
                {
                    // Shows a plain "0" when nothing is owned, otherwise owned versus cards needed
                    // for the next level, such as "5/20".
                    var owning = "0";
                    if (card.Data.NumOfCardsOwned > 0)
                        owning = $"{card.Data.NumOfCardsOwned}/{CardUpgradeConstants.GetNeededCardsForLevelUpgrade(card)}";
                    OwningCard.text = owning;
                }

                if (CardCounter)
                {
                    CardCounter.text = $"{donation.Donated}/{donation.Requested}";
                }

                if (ProgressBar)
                {
                    // Fill is the donated fraction, for example 3 of 10 gives 0.3.
                    ProgressBar.fillAmount = (float)donation.Donated / (float)donation.Requested;
                }

                if (CardRarity)
                {
                    CardRarity.Term = LeveledCardPresets.Instance.GetPlayerRarityTerm(card.Definition.Rarity).Term;
                    CardRarity.GetComponent<TextMeshProUGUI>().color = LeveledCardPresets.Instance.GetBackgroundColor(card.Definition.Rarity);
                }

                if (CardName)
                {
                    CardName.SetText(card.Definition.GetLocalizedName());
                }

                if (Avatar)
                {
                    // Uses the head sprite of the player avatar whose CardId matches the requested
                    // card.
                    Avatar.sprite = LeveledCardPresets.Instance.AvatarsDefinition.AvatarsForPlayers.Find(x => x.CardId == _card).AvatarDefinition.HeadSprite;
                }

                if (OwnDonationGO)
                    OwnDonationGO.SetActive(IsLocalDonation);

                if (OtherDonationGO)
                    OtherDonationGO.SetActive(!IsLocalDonation);

                if (Donate)
                {
                    // Donate is usable only when the card is owned and at least one card can still
                    // be given; the label then shows 1 in the ready color, otherwise 0 in the
                    // other color.
                    Donate.interactable = card.Data.Owned && _leftNumToAll > 0;
                    if (DonateNumText)
                    {
                        DonateNumText.color = Donate.interactable ? readyDonateColor : notReadyDonateColor;
                        DonateNumText.text = (Donate.interactable ? 1 : 0).ToString();
                    }
                }

                if (DonateAll)
                    DonateAll.gameObject.SetActive(card.Data.Owned && _leftNumToAll > 1);

                if (DonateAllNum)
                    DonateAllNum.text = _leftNumToAll.ToString();
            }
        }

        public void DonationEnter()
        {
            // Gives one card to the requester.
            _parentController.Donate(Data.UserID, 1);
        }

        public void DonationAllEnter()
        {
            // Gives the amount computed by the last UpdateDonation, not a fresh count.
            _parentController.Donate(Data.UserID, _leftNumToAll);
        }
    }
}

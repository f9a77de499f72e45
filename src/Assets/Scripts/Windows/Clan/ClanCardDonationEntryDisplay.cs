/*
 * Renders one row for a clan card request and forwards donations to the parent donations window.
 * SetData stores the requesting player's profile and shows their name and flag. UpdateDonation
 * then fills in card details from the locally cached copy of the requested card: owned versus
 * needed for the next level, request progress, rarity, name and avatar. From the request's
 * remaining count and the local stock it works out how many cards can be given at once. That
 * number enables Donate (one card) and DonateAll (the whole amount). The local player's own
 * request uses a separate layout.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.ClientModels;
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
        public I2.Loc.Localize CardRarity;
		public Image ProgressBar;
	    public Image Avatar;
        public FlagDisplayMember FlagDisplay;
		public GameObject OwnDonationGO;
		public GameObject OtherDonationGO;
        public Button Donate;
        public Button DonateAll;

        public Color readyDonateColor;
        public Color notReadyDonateColor;

		/// <summary>
		/// The current request; it stays null until SetData or UpdateDonation receives one.
		/// </summary>
		internal ClanCardDonation Data;

	    private PlayerProfileModel _user;
	    private ClanDonationsWindowController _parentController;
	    /// <summary>
	    /// The number of cards the local player can give at once. It ranges from 0 up to the
	    /// smaller of the remaining requested count and the cards owned.
	    /// </summary>
	    private int _leftNumToAll;

	    CharacterCardID _card;

	    bool _timerListenerRegistered = false;
	    public bool IsLocalDonation
	    {
		    get
		    {
			    // A row is the local player's own when the request's user ID matches the signed-in
			    // PlayFab ID.
			    return Data != null && Data.UserID == Singleton<PlayfabManager>.Instance.PlayfabId;
		    }
	    }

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

				// Only the first listed location sets the flag. A profile with no locations keeps
				// the previous flag.
				if (FlagDisplay && _user.Locations.Count >= 1)
				{
					FlagDisplay.SetFlag(_user.Locations[0].CountryCode.ToString());
				}
			}

            // Runs even when user is null, so the card part still refreshes.
            UpdateDonation(donation);
        }

        public void UpdateDonation(ClanCardDonation donation)
        {
            Data = donation;

            // A null donation clears Data, but every label keeps its previous values.
            if(donation != null)
            {
                _card = CardIDUtils.ToEnum(donation.CardID);

                CharacterCard card = ABaseCard<CharacterCardID, CharacterCardDefinition, Data.Cards.CharacterCardData, CharacterCard>.GetCachedCard(_card);

                // Example: requested 10, donated 4, owned 3 gives min(6, 3) = 3. If Donated
                // exceeds Requested, the Max keeps the result at 0.
                _leftNumToAll = Mathf.Max(0, Mathf.Min(donation.Requested - donation.Donated, card.Data.NumOfCardsOwned));

                if (OwningCard)
                {
                    string owningString = "0";
                    // Owning no cards shows "0". Otherwise the label shows owned over the count
                    // returned for Level+1, for example 5/20.
                    if (card.Data.NumOfCardsOwned > 0)
                        owningString = string.Format("{0}/{1}", card.Data.NumOfCardsOwned, CardUpgradeConstants.GetNeededCardsForLevelUpgrade(card.Data.Level+1));
                    OwningCard.text = owningString;
                }

                if (CardCounter)
                    CardCounter.text = string.Format("{0}/{1}", donation.Donated, donation.Requested);

                if (ProgressBar)
                    ProgressBar.fillAmount = (float)donation.Donated / donation.Requested;

                if (CardRarity)
                {
                    CardRarity.Term = LeveledCardPresets.Instance.GetPlayerRarityTerm(card.Definition.Rarity).Term;
                    CardRarity.GetComponent<TextMeshProUGUI>().color = LeveledCardPresets.Instance.GetBackgroundColor(card.Definition.Rarity);
                }

                if (CardName)
                    CardName.SetText(card.Definition.GetLocalizedName());

                if (Avatar)
                    Avatar.sprite = LeveledCardPresets.Instance.AvatarsDefinition.AvatarsForPlayers.Find(x => x.CardId == _card).AvatarDefinition.HeadSprite;

                if (OwnDonationGO)
                    OwnDonationGO.SetActive(IsLocalDonation);

                if (OtherDonationGO)
                    OtherDonationGO.SetActive(!IsLocalDonation);

                if (Donate)
                {
                    // Donating a single card needs the card owned and at least one card givable.
                    Donate.interactable = card.Data.Owned && _leftNumToAll > 0;
                    if (DonateNumText)
                    {
                        DonateNumText.color = Donate.interactable ? readyDonateColor : notReadyDonateColor;
                        // The label shows 1 when a single donation is possible and 0 otherwise.
                        DonateNumText.text = (Donate.interactable ? 1 : 0).ToString();
                    }
                }

                if (DonateAll)
                {
                    // Donate-all appears only when more than one card can be given, since one card
                    // is already covered by Donate.
                    DonateAll.gameObject.SetActive(card.Data.Owned && _leftNumToAll > 1);
                }

                if (DonateAllNum)
                {
                    DonateAllNum.text = _leftNumToAll.ToString();
                }
            }
        }

		public void DonationEnter()
		{
	        // The parent window performs the donation of one card for the requester's user ID.
	        _parentController.Donate(Data.UserID, 1);
		}

	    public void DonationAllEnter()
	    {
			// Sends the amount computed at the last UpdateDonation, so it reflects stock as of
			// that refresh.
			_parentController.Donate(Data.UserID, _leftNumToAll);
        }
	}
}

/*
 * Drives a window that either creates a new clan or edits an existing clan's badge, privacy and
 * trophy requirement, chosen by whether PrepareToOpenWindow receives a ClanData. Five scrolling
 * pickers each write one slot of Badge.UsedIndexes and redraw the badge, whose hash is what gets
 * sent. The type picker's index 0 means private, and the trophy picker's index is multiplied by
 * TrophiesStep. Creation charges the fee locally before calling ClanPlayFab, and edits call
 * SaveClanSettings; both answer through ClanPlayFab events subscribed in OnEnable. Errors are
 * shown by setting a localization term taken from the I2TermSelector fields.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Utils.I2Utils;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using UnityEngine.Scripting;
using static Assets.Scripts.Core.Game;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;

public class CreateClanController : WindowControllerExtended
{
	[Space(10f)]
	public TMP_InputField ClanName;

	public BadgeShow Badge;

	public ScrollingButtons Button0;

	public ScrollingButtons Button1;

	public ScrollingButtons Button2;

	public ScrollingButtons Button3;

	public ScrollingButtons Button4;

	public ScrollingButtons ClanTypePicker;

	public Localize ClanTypeLocalized;

	public ScrollingButtons TrophiesRequiredPicker;

	public Button CreateButton;

	public Button CloseButton;

	public Button ChangeButton;

	public I2TermSelector TermPrivate;

	public I2TermSelector TermPublic;

	public I2TermSelector TermEmptyName;

	public I2TermSelector TermNameTaken;

	public I2TermSelector TermUserAlreadyInClan;

	public I2TermSelector TermNoClanId;

	public I2TermSelector TermUserToAddMissingId;

	public I2TermSelector TermClanIsFull;

	public I2TermSelector TermUknownError;

	public I2TermSelector TermInsufficientFunds;

	public Localize ErrorTextLocalized;

	public TextMeshProUGUI ErrorText;

	public TextMeshProUGUI TextFixedName;

	public GameObject CreateClanTitle;

	public GameObject ChangeSettingTitle;

	public int TrophiesStep = 200;

	/// <summary>
	/// Clan being edited; set only when the window opens with a ClanData, and read by LoadClanData
	/// and ChangeClanSettings.
	/// </summary>
	private ClanData clan;

	protected internal override void PrepareToOpenWindow(object context)
	{
		// The type picker defaults to index 1 (public) before branching; in edit mode LoadClanData
		// then overrides it from the clan's IsPrivate flag.
		ClanTypePicker.CurrentIndex = 1;
		if (context is ClanData)
		{
			SetWindowType(false);
			clan = (ClanData)context;
			LoadClanData();
		}
		else
		{
			SetWindowType(true);
		}
	}

	public void TryCreateClan()
	{
		if (Badge == null)
		{
			return;
		}
		if (ClanName == null)
		{
			return;
		}
		if (ClanTypePicker == null)
		{
			return;
		}
		if (TrophiesRequiredPicker == null)
		{
			return;
		}
		// An empty name stops here with the localized error, before any price check or charge.
		if (ClanName.text.Length == 0)
		{
			ErrorTextLocalized.Term = TermEmptyName.Term;
			return;
		}
		// Without enough currency the shop opens on the tab matching the fee's currency, with any
		// other currency going to Offers, and nothing is sent.
		CurrencyAmount price = Currency.GetPrice(PriceNames.CreateClanFee);
		if (!Currency.Instance.HasEnoughCurrency(price))
		{
			switch (price.ID)
			{
				case CurrencyID.Diamonds:
					WindowExt.ShowShop(NewShopWindowController.Tab.Diamonds);
					break;
				case CurrencyID.Coins:
					WindowExt.ShowShop(NewShopWindowController.Tab.Coins);
					break;
				default:
					WindowExt.ShowShop(NewShopWindowController.Tab.Offers);
					break;
			}
			return;
		}
		int hash = Badge.GetHash();
		string clanName = ClanName.text;
		bool isPrivate = ClanTypePicker.CurrentIndex == 0;
		// Trophy limit is picker index times TrophiesStep, e.g. index 3 with the default step of
		// 200 gives 600.
		int trophieLimit = TrophiesRequiredPicker.CurrentIndex * TrophiesStep;
		// The fee is deducted locally before the server call; the result arrives later through
		// OnTryClanCreated into ClanCreationResponse.
		Currency.Instance.SpendCurrencyLocal(price);
		ClanPlayFab.Instance.CreateClanFunction(clanName, hash, isPrivate, trophieLimit);
	}

	private void Start()
	{
		SetText();
		// SetText runs first so every picker label and the type and trophy texts show their
		// current values; the error line starts empty.
		ErrorText.text = string.Empty;
	}

	private void OnEnable()
	{
		if (Button0)
		{
			Button0.SignalOnIndexChanged.AddListener(SetBGColorIndex);
			// Each badge picker's item count comes from the matching Badge.data array: colors for
			// pickers 0, 2 and 4, patterns for 1 and symbols for 3.
			Button0.ItemsCount = Badge.data.Colors.Length;
		}
		if (Button1)
		{
			Button1.SignalOnIndexChanged.AddListener(SetPatternIndex);
			Button1.ItemsCount = Badge.data.Patterns.Length;
		}
		if (Button2)
		{
			Button2.SignalOnIndexChanged.AddListener(SetPatternColorIndex);
			Button2.ItemsCount = Badge.data.Colors.Length;
		}
		if (Button3)
		{
			Button3.SignalOnIndexChanged.AddListener(SetSymbolIndex);
			Button3.ItemsCount = Badge.data.Symbols.Length;
		}
		if (Button4)
		{
			Button4.SignalOnIndexChanged.AddListener(SetSymbolColorIndex);
			Button4.ItemsCount = Badge.data.Colors.Length;
		}
		if (CreateButton)
		{
			CreateButton.onClick.AddListener(TryCreateClan);
			CreateButton.interactable = true;
		}
		if (TrophiesRequiredPicker)
		{
			TrophiesRequiredPicker.SignalOnIndexChanged.AddListener(ChangeTrophiesRequirementText);
		}
		if (ClanTypePicker)
		{
			ClanTypePicker.SignalOnIndexChanged.AddListener(ChangeClanTypeText);
		}
		// Server answers for both creation and settings edits reach this window only while it is
		// enabled.
		ClanPlayFab.Instance.OnTryClanCreated.AddListener(ClanCreationResponse);
		ClanPlayFab.Instance.OnClanSettingChange.AddListener(ChangeClanSettingsResponse);
		if (ClanName)
		{
			ClanName.onEndEdit.AddListener(LocalNameValidation);
		}
		if (CloseButton)
		{
			CloseButton.onClick.AddListener(OnCloseButtonClicked);
			CloseButton.interactable = true;
		}
		if (ChangeButton)
		{
			ChangeButton.onClick.AddListener(ChangeClanSettings);
			ChangeButton.interactable = true;
		}
	}

	private void OnDisable()
	{
		if (Button0)
		{
			Button0.SignalOnIndexChanged.RemoveListener(SetBGColorIndex);
		}
		if (Button1)
		{
			Button1.SignalOnIndexChanged.RemoveListener(SetPatternIndex);
		}
		if (Button2)
		{
			Button2.SignalOnIndexChanged.RemoveListener(SetPatternColorIndex);
		}
		if (Button3)
		{
			Button3.SignalOnIndexChanged.RemoveListener(SetSymbolIndex);
		}
		if (Button4)
		{
			Button4.SignalOnIndexChanged.RemoveListener(SetSymbolColorIndex);
		}
		if (CreateButton)
		{
			CreateButton.onClick.RemoveListener(TryCreateClan);
		}
		if (TrophiesRequiredPicker)
		{
			TrophiesRequiredPicker.SignalOnIndexChanged.RemoveListener(ChangeTrophiesRequirementText);
		}
		if (ClanTypePicker)
		{
			ClanTypePicker.SignalOnIndexChanged.RemoveListener(ChangeClanTypeText);
		}
		// Unsubscribes from the ClanPlayFab events only while its instance still exists.
		if (ClanPlayFab.Instance)
		{
			ClanPlayFab.Instance.OnTryClanCreated.RemoveListener(ClanCreationResponse);
			ClanPlayFab.Instance.OnClanSettingChange.RemoveListener(ChangeClanSettingsResponse);
		}
		if (ClanName)
		{
			ClanName.onEndEdit.RemoveListener(LocalNameValidation);
		}
		if (CloseButton)
		{
			CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
		}
		if (ChangeButton)
		{
			ChangeButton.onClick.RemoveListener(ChangeClanSettings);
		}
	}

	private void SetWindowType(bool creating)
	{
		if (creating)
		{
			if (Badge)
			{
				// New clans start from a fixed badge hash, and the five pickers are then aligned
				// with the indexes that hash produced so labels and badge agree.
				Badge.SetupFlagFromHash(902060105);
			}
			if (Button0)
			{
				Button0.CurrentIndex = Badge.UsedIndexes[0];
			}
			if (Button1)
			{
				Button1.CurrentIndex = Badge.UsedIndexes[1];
			}
			if (Button2)
			{
				Button2.CurrentIndex = Badge.UsedIndexes[2];
			}
			if (Button3)
			{
				Button3.CurrentIndex = Badge.UsedIndexes[3];
			}
			if (Button4)
			{
				Button4.CurrentIndex = Badge.UsedIndexes[4];
			}
		}
		// Create mode shows the name input, Create button and create title; edit mode shows the
		// fixed name text, Change button and settings title instead.
		if (CreateButton)
		{
			CreateButton.gameObject.SetActive(creating);
		}
		if (ChangeButton)
		{
			ChangeButton.gameObject.SetActive(!creating);
		}
		if (TextFixedName)
		{
			TextFixedName.gameObject.SetActive(!creating);
		}
		if (ClanName)
		{
			ClanName.gameObject.SetActive(creating);
		}
		if (ChangeSettingTitle)
		{
			ChangeSettingTitle.SetActive(!creating);
		}
		if (CreateClanTitle)
		{
			CreateClanTitle.SetActive(creating);
		}
	}

	private void ChangeClanSettings()
	{
		// Both buttons stay disabled until the server answers; a success closes the window
		// (ClanScreenController), a refusal turns them back on.
		ChangeButton.interactable = false;
		CloseButton.interactable = false;
		// Uses the same mapping as creation, type index 0 private and trophy limit index times
		// TrophiesStep, but no fee is checked or spent.
		ClanPlayFab.Instance.SaveClanSettings(clan.ClanID, Badge.GetHash(), ClanTypePicker.CurrentIndex == 0, TrophiesRequiredPicker.CurrentIndex * TrophiesStep);
	}

	private void ChangeClanSettingsResponse(int errorID)
	{
		// Both buttons are re-enabled for any errorID, so the window stays usable for another try.
		ChangeButton.interactable = true;
		CloseButton.interactable = true;
	}

	private void SetBGColorIndex(int i)
	{
		// Picker 0 owns slot 0 of UsedIndexes; each setter below updates its label, then its slot,
		// then redraws the badge from all five slots.
		ChangeBadgePickerText(Button0, i);
		Badge.UsedIndexes[0] = i;
		Badge.SetupFlag();
	}

	private void SetPatternIndex(int i)
	{
		ChangeBadgePickerText(Button1, i);
		Badge.UsedIndexes[1] = i;
		Badge.SetupFlag();
	}

	private void SetPatternColorIndex(int i)
	{
		ChangeBadgePickerText(Button2, i);
		Badge.UsedIndexes[2] = i;
		Badge.SetupFlag();
	}

	private void SetSymbolIndex(int i)
	{
		ChangeBadgePickerText(Button3, i);
		Badge.UsedIndexes[3] = i;
		Badge.SetupFlag();
	}

	private void SetSymbolColorIndex(int i)
	{
		ChangeBadgePickerText(Button4, i);
		Badge.UsedIndexes[4] = i;
		Badge.SetupFlag();
	}

	private void ChangeTrophiesRequirementText(int index)
	{
		// Shows the actual limit rather than the index: index 2 with step 200 displays 400.
		TrophiesRequiredPicker.displayedText.text = (index * TrophiesStep).ToString();
	}

	private void ChangeClanTypeText(int i)
	{
		// Index 0 shows the private term and 1 the public term; any other index, or a missing
		// selector, leaves the text unchanged.
		if (i == 0)
		{
			if (TermPrivate == null)
			{
				return;
			}
			ClanTypeLocalized.Term = TermPrivate.Term;
		}
		else if (i == 1)
		{
			if (TermPublic == null)
			{
				return;
			}
			ClanTypeLocalized.Term = TermPublic.Term;
		}
	}

	private void ClanCreationResponse(int errorCode)
	{
		// Zero means success; codes 101 to 107 each map to one localized message and any other
		// code to the unknown-error term.
		if (errorCode == 0)
		{
			SuccesfullCreation();
			return;
		}
		switch (errorCode)
		{
		case 101:
			ErrorTextLocalized.Term = TermEmptyName.Term;
			break;
		case 102:
			ErrorTextLocalized.Term = TermUserAlreadyInClan.Term;
			break;
		case 103:
			ErrorTextLocalized.Term = TermNameTaken.Term;
			break;
		case 104:
			ErrorTextLocalized.Term = TermNoClanId.Term;
			break;
		case 105:
			ErrorTextLocalized.Term = TermUserToAddMissingId.Term;
			break;
		case 106:
			ErrorTextLocalized.Term = TermClanIsFull.Term;
			break;
		case 107:
			ErrorTextLocalized.Term = TermInsufficientFunds.Term;
			break;
		default:
			ErrorTextLocalized.Term = TermUknownError.Term;
			break;
		}
		// Every nonzero code ends with a PlayfabManager resync, after the fee was already deducted
		// locally by TryCreateClan.
		DorlaVia.Utils.Singleton<PlayfabManager>.Instance.ResyncData();
	}

	private void SuccesfullCreation()
	{
		// Success is logged to Firebase before the window closes.
		FirebaseManager.LogClanCreated();
		CloseWindow();
	}

	private void LocalNameValidation(string name)
	{
		// Runs when name editing ends: an empty name sets the error term, while any other name
		// clears the error text directly.
		if (name.Length == 0)
		{
			ErrorTextLocalized.Term = TermEmptyName.Term;
		}
		else
		{
			ErrorText.text = string.Empty;
		}
	}

	private void OnCloseButtonClicked()
	{
		CloseWindow();
	}

	private void ChangeBadgePickerText(ScrollingButtons button, int index)
	{
		if (!(button == null) && !(button.displayedText == null))
		{
			// The label is 1-based over the item count, e.g. index 0 of 8 items shows "1/8"; a
			// missing button or label is skipped.
			button.displayedText.text = index + 1 + "/" + button.ItemsCount;
		}
	}

	private void SetText()
	{
		// Refreshes every label from the pickers' current indexes; all seven pickers must be
		// assigned here, since none is null-checked before CurrentIndex is read.
		ChangeBadgePickerText(Button0, Button0.CurrentIndex);
		ChangeBadgePickerText(Button1, Button1.CurrentIndex);
		ChangeBadgePickerText(Button2, Button2.CurrentIndex);
		ChangeBadgePickerText(Button3, Button3.CurrentIndex);
		ChangeBadgePickerText(Button4, Button4.CurrentIndex);
		ChangeClanTypeText(ClanTypePicker.CurrentIndex);
		ChangeTrophiesRequirementText(TrophiesRequiredPicker.CurrentIndex);
	}

	private void LoadClanData()
	{
		if (TextFixedName)
		{
			TextFixedName.text = clan.ClanName;
		}
		if (Badge)
		{
			// The badge is rebuilt from the clan's stored hash, then the five pickers copy
			// Badge.UsedIndexes so they match it.
			Badge.SetupFlagFromHash(clan.FlagData);
		}
		if (Button0)
		{
			Button0.CurrentIndex = Badge.UsedIndexes[0];
		}
		if (Button1)
		{
			Button1.CurrentIndex = Badge.UsedIndexes[1];
		}
		if (Button2)
		{
			Button2.CurrentIndex = Badge.UsedIndexes[2];
		}
		if (Button3)
		{
			Button3.CurrentIndex = Badge.UsedIndexes[3];
		}
		if (Button4)
		{
			Button4.CurrentIndex = Badge.UsedIndexes[4];
		}
		if (ClanTypePicker)
		{
			if (clan.IsPrivate)
			{
				ClanTypePicker.CurrentIndex = 0;
			}
			else
			{
				ClanTypePicker.CurrentIndex = 1;
			}
		}
		if (TrophiesRequiredPicker)
		{
			// Integer division back to a picker index: a CrownLimit of 650 with step 200 gives
			// index 3, which is shown as 600.
			TrophiesRequiredPicker.CurrentIndex = clan.CrownLimit / TrophiesStep;
		}
		SetText();
	}
}

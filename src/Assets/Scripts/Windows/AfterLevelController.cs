/*
 * Drives the post-match results window. When it opens with a match manager as context, it fills in
 * both players' names, clan badges, country flags and avatars, and decides victory or defeat from
 * the score. For non-tournament wins it also rolls currency, card and chest rewards. A league win
 * waits for the rewards animation's completion signal before calling DoAfterAnimation, while
 * defeats and tournament wins call it directly; that method credits wins and reveals the buttons
 * one after another through coroutines. Button listeners are added in ShowWindow and removed in
 * HideWindow. Continuing may first pass through a special offer window, whose event comes back
 * here, before the window closes and the championship or main screen is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Graphic.Rewards;
using DG.Tweening;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Data.Offers;
using I2.Loc;
using Assets.Scripts.Utils.I2Utils;
using DorlaVia.Server.Playfab;
using Newtonsoft.Json;
using Assets.Scripts.Mobile;
using Assets.Scripts.Core.Graphic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Windows
{
	public class AfterLevelController : AfterLevelBaseController
	{
		
		/// <summary>
		/// Seconds counted down by ContinueCoroutine before it continues on its own. Each loop
		/// waits one second, so the default 9 gives about nine seconds, and zero or a negative
		/// value continues at once.
		/// </summary>
		public int ContinueTime = 9;
		/// <summary>
		/// Animator parameter hashes are computed once. SetupWindow gives the winner's avatar
		/// animator the happy trigger and the loser's animator the sad one.
		/// </summary>
		private readonly int _animateHappy = Animator.StringToHash("AnimateHappy");
		private readonly int _animateSad = Animator.StringToHash("AnimateSad");

		[Space(10)]
		public CardRewardsDisplay RewardsDisplay;
		/// <summary>
		/// Shown instead of RewardsDisplay after a league defeat and hidden on a league win;
		/// tournament matches hide both panels.
		/// </summary>
		public GameObject DefeaRewardDisplay;
		public Animator ContainerAnimator;
		public TextMeshProUGUI ScoreText;
		public AfterLevelBonusDisplay AfterLevelBonusDisplay;
		public ToggleGameObject TrainerToggler;
		public GameObject WinnerHighlightLeft;
		public GameObject WinnerHighlightRight;
		public TextMeshProUGUI OpponentNameText;
		public BadgeShow OpponentBadge;
		public BadgeShow PlayerBadge;
		public TextMeshProUGUI PlayerClanName,OpponentClanName;
		/// <summary>
		/// Overwritten with the current opponent's PlayFab ID on every open, before any context
		/// check.
		/// </summary>
		public string OpponentIDstring;
		/// <summary>
		/// Crown markers show for league matches and token markers for tournaments; SetupWindow
		/// toggles both pairs from IsTournament.
		/// </summary>
		public GameObject CrownsLeft,CrownsRight;
		public GameObject TokensLeft, TokensRight;
		public Image LeftPlayerFlag;
		public TextMeshProUGUI LeftPlayerFlagText;
		public Image RightPlayerFlag;
		public TextMeshProUGUI RightPlayerFlagText;
		public PlayerAvatarController LeftPlayerAvatar;
		public PlayerAvatarController RightPlayerAvatar;
		public Animator LeftPlayerAvatarAnimator;
		public Animator RightPlayerAvatarAnimator;
		public MatchResultsDisplay ScoreResults;
		public ProfileDisplayInWindow ProfileDisplay;

		[Header("Buttons")]
		public UnityEngine.UI.Button NextButton;
		public UnityEngine.UI.Button ClaimBtn;
		public UnityEngine.UI.Image IconCurrency;
		public UnityEngine.UI.Button SpecialOfferButton;
		public UnityEngine.UI.Button AlbumBtn;
		public UnityEngine.UI.Button ShopBtn;
		/// <summary>
		/// Active only when a tournament match ends in defeat; it shares OnShopClicked with
		/// ShopBtn.
		/// </summary>
		public UnityEngine.UI.Button ShopButtonOnTournamentDefeat;

		[Header("Window title")]
		public Localize TitleLocalize;
		public I2ColoredTermSelector VictoryTerm;
		public I2ColoredTermSelector DrawTerm;
		public I2ColoredTermSelector DefeatTerm;
		[Header("Continue CountDown")]
		public Localize ContinueButtonLocalize;
		public Localize CountDownLocalize;
		[Header("Continue Localization")]
		public I2TermSelector NextMatchTerm;
		public I2TermSelector NextMatchBtnTerm;
		public I2TermSelector RestartMatchTerm;
		public I2TermSelector RestartMatchBtnTerm;
		public I2TermSelector ClaimableRewardTerm;
		public I2TermSelector ClaimableRewardBtnTerm;

		[Header("Particles")]
		public GameObject Particles;

        /// <summary>
        /// Taken from the open context. Later steps read the scores, settings and tournament flag
        /// from it, so it must be set before SetupWindow runs.
        /// </summary>
        private MatchManager _matchManager;
		/// <summary>
		/// Filled by GetNextMatch only after a win and cleared by ResetWindow, so a defeat
		/// continues to the main screen with a null campaign ID.
		/// </summary>
		private string _nextCampaignID;
		private string _nextMatchID;

		/// <summary>
		/// Rolled in UpdateObjectives on a league win and credited to Currency in DoAfterAnimation;
		/// it shows in the inspector but cannot be edited there.
		/// </summary>
		[SerializeField, DisableInInspector] private List<CurrencyAmount> _currencyRewards;
		private List<CharacterCardAmount> _cardRewards;
		private string _claimableRewardAtCampaign;
		private MultiplayerLevelSettings _lvlSettings;
		private MultiplayerArena _MPMatch;
		/// <summary>
		/// Handle of the running auto-continue countdown. It is set back to null when the countdown
		/// ends or is stopped.
		/// </summary>
		private Coroutine _currentCoroutine;
		/// <summary>
		/// True when GetNextMatch returned a season or match different from the one just played.
		/// </summary>
		private bool _nextMatchAvailable;
		private bool _openBeforeLevel;

		#region EVENTS

		/// <summary>
		/// Each null check lets a layout leave out a button without breaking the subscription.
		/// </summary>
		protected internal override void ShowWindow()
		{
			base.ShowWindow();

			if (NextButton != null)
			{
				NextButton.onClick.AddListener(OnContinueClicked);
			}
			if (SpecialOfferButton != null)
			{
				SpecialOfferButton.onClick.AddListener(OnSpecialOfferClicked);
			}
			if (AlbumBtn != null)
			{
				AlbumBtn.onClick.AddListener(OnPlayersClicked);
			}
			if (ShopBtn != null)
			{
				ShopBtn.onClick.AddListener(OnShopClicked);
			}
			if (ShopButtonOnTournamentDefeat)
			{
				ShopButtonOnTournamentDefeat.onClick.AddListener(OnShopClicked);
			}
		}

		/// <summary>
		/// Removes exactly the handlers ShowWindow added, so reopening the window does not stack
		/// listeners.
		/// </summary>
		protected internal override void HideWindow()
		{
			base.HideWindow();

			if (NextButton != null)
			{
				NextButton.onClick.RemoveListener(OnContinueClicked);
			}
			if (SpecialOfferButton != null)
			{
				SpecialOfferButton.onClick.RemoveListener(OnSpecialOfferClicked);
			}
			if (AlbumBtn != null)
			{
				AlbumBtn.onClick.RemoveListener(OnPlayersClicked);
			}
			if (ShopBtn != null)
			{
				ShopBtn.onClick.RemoveListener(OnShopClicked);
			}
			if (ShopButtonOnTournamentDefeat)
			{
				ShopButtonOnTournamentDefeat.onClick.RemoveListener(OnShopClicked);
			}
		}

		/// <summary>
		/// Claims every event because stopPropagation is always true, but acts only on the
		/// special-offer event. Its param is the ID string of the screen to go to, and an ID that
		/// maps to Undefined falls back to the normal continue path.
		/// </summary>
		public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
		{
			stopPropagation = true;

			if (eventID == SpecialOfferWindowController.SpecialOfferEventID)
			{
				string returnScreenID = (string)param;
				var returnScreen = ScreenUtils.ScreenIDToEnum(returnScreenID);

				if (returnScreen != ScreenID.Undefined)
				{
					CloseWindow(null, windowReturnData =>
					{
						ScreenMgr.ChangeScreen(returnScreen.ToStringID());
					});
				}
				else
				{
					ProceedContinue();
				}
			}
		}

		/// <summary>
		/// Reached in three ways: from the rewards animation signal after a league win, or directly
		/// from SetupWindow after a tournament win or any defeat. Only a victory credits rewards:
		/// currency only outside tournaments, where UpdateObjectives rolled it, and XP in every
		/// case.
		/// </summary>
		public void DoAfterAnimation()
		{
			if (_result == MatchManager.Result.Victory) //true win
			{
                if (!_matchManager.IsTournament)
				{
					Currency.Instance.AddCurrencies(_currencyRewards);
				}
				AddXPForWin();

				StartCoroutine(ShowButtonsAfterVictory());
			}
			else
			{
				StartCoroutine(ShowButtonsAfterLoosing());
			}
		}

		/// <summary>
		/// Passes the XP amount per win together with the world position of the XP reward card. The
		/// position stays Vector3.zero when there is no rewards display or XP card.
		/// </summary>
		void AddXPForWin()
		{
			Vector3 xpPosition = Vector3.zero;
			if (RewardsDisplay != null)
			{
				if (RewardsDisplay.XPRewardCard != null)
				{
					xpPosition = RewardsDisplay.XPRewardCard.transform.position;
				}
			}
			ProfileDisplay.AddXP(GlobalData.ApplicationDataLoaded.XPPerWin, xpPosition);
		}


		#endregion

		/// <summary>
		/// Reads the opponent from MultiplayerData, fills both identity panels, then resets and
		/// sets up the result. The opponent name and clan lines are skipped, and errors are logged,
		/// when the context is not a MatchManager or the name text is missing. The flag and
		/// player-clan steps below still run in that case.
		/// </summary>
		protected internal override void PrepareToOpenWindow(object context)
		{
			_matchManager = context as MatchManager;
			OpponentIDstring = MultiplayerData.CurrentOpponent.PlayfabID;
			if (_matchManager != null && OpponentNameText != null)
			{
				// An empty clan name marks an opponent without a clan. Such an opponent gets badge
				// hash -1, and the clan label is hidden whenever the hash is -1.
				int opponentClanBadge = MultiplayerData.CurrentOpponent.ClanName == string.Empty ? -1 : MultiplayerData.CurrentOpponent.ClanBadgeHash;
				OpponentNameText.text = MultiplayerData.CurrentOpponent.Name;
				if (OpponentBadge)
				{
					OpponentBadge.SetupFlagFromHash(opponentClanBadge);
				}
				if (OpponentClanName)
				{
					bool hasClan = opponentClanBadge != -1;
					OpponentClanName.gameObject.SetActive(hasClan);
					if (hasClan)
					{
						OpponentClanName.text = MultiplayerData.CurrentOpponent.ClanName;
					}
					else
					{
						OpponentClanName.SetText(string.Empty);
					}
				}
			}
			else
			{
				if(_matchManager == null)
				{
					Debug.LogError("Match manager is not in context");
				}
				if(OpponentNameText == null)
				{
					Debug.LogError("OpponentNameText is not assigned");
				}
				if(OpponentIDstring == null)
				{
					Debug.LogError("OpponentIDText is not assigned");
				}
			}

			// Flag sprites are loaded from Resources by country code. When no sprite exists, the
			// country code is shown as text instead, and the text object is active only in that
			// case.
			Sprite rightPlayerFlagSprite = Resources.Load<Sprite>("Flags/Flag_" + MultiplayerData.CurrentOpponent.Country);
			Sprite leftPlayerFlagSprite = Resources.Load<Sprite>("Flags/Flag_" + MultiplayerData.PlayerCountry);
			if (rightPlayerFlagSprite != null)
			{
				RightPlayerFlag.sprite = rightPlayerFlagSprite;

			}
			else
			{
				RightPlayerFlagText.text = MultiplayerData.CurrentOpponent.Country;
			}
			RightPlayerFlagText.gameObject.SetActive(rightPlayerFlagSprite == null);

			if (leftPlayerFlagSprite != null)
			{
				LeftPlayerFlag.sprite = leftPlayerFlagSprite;

			}
			else
			{
				LeftPlayerFlagText.text = MultiplayerData.PlayerCountry;
			}
			LeftPlayerFlagText.gameObject.SetActive(leftPlayerFlagSprite == null);

			// The player's own clan counts as absent when there is no clan data or its ID is
			// empty, which gives badge -1 as in the opponent branch.
			ClanData cd = ClanPlayFab.Instance.Clan;
			int clanBadge = cd == null || cd.ClanID == string.Empty ? -1 : cd.FlagData;
			if (PlayerBadge)
			{
				PlayerBadge.SetupFlagFromHash(clanBadge);
			}
			if (PlayerClanName)
			{
				bool hasClan = clanBadge != -1;
				PlayerClanName.gameObject.SetActive(hasClan);
				if (hasClan)
				{
					PlayerClanName.SetText(ClanPlayFab.Instance.Clan.ClanName);
				}
				else
				{
					PlayerClanName.SetText(string.Empty);
				}
			}

			// The reset must come first: it hides the buttons and clears the next-match IDs that
			// setup may then fill.
			ResetWindow();
			SetupWindow();
		}

		protected internal override void OnWindowOpened()
		{
			base.OnWindowOpened();
			// The handler removes itself when it fires, so DoAfterAnimation runs from this signal
			// at most once per open.
			RewardsDisplay.OnAnimationDoneSignal.RemoveListener(OnRewardsAnimationComplete);
			RewardsDisplay.OnAnimationDoneSignal.AddListener(OnRewardsAnimationComplete);
			RewardsDisplay.ChestInteractable = true;

			FirebaseManager.LogNewScreen(WindowID.AfterLevel.ToString(), FirebaseManager.PuppetScreenClass.Gameplay);
		}
		#region Setup

		private void ResetWindow()
		{
			// Restarts the container animation from its start state, because the same window
			// object is reused for every match.
			ContainerAnimator.SetTrigger("Restart");
			_nextCampaignID = null;
			_nextMatchID = null;
			_openBeforeLevel = false;

			if (RewardsDisplay != null)
			{
				RewardsDisplay.gameObject.SetActive(true);
			}
			// Buttons start hidden; ShowButton reveals them later.
			if (NextButton != null)
			{
				NextButton.gameObject.SetActive(false);
			}
			if (CountDownLocalize != null)
			{
				CountDownLocalize.gameObject.SetActive(false);
			}
			if (SpecialOfferButton != null)
			{
				SpecialOfferButton.gameObject.SetActive(false);
			}
		}

		private void SetupWindow()
		{
			// Only a strictly higher left score counts as a victory. So 3:1 is a win, while 2:2
			// and 1:3 both take the defeat path.
			if (_matchManager.ScoreLeft > _matchManager.ScoreRight)
			{
				_result = MatchManager.Result.Victory;
			}
			else
			{
				_result = MatchManager.Result.Defeat;
			}

			if (ScoreText != null)
			{
				ScoreText.text = string.Format("{0}:{1}", _matchManager.ScoreLeft, _matchManager.ScoreRight);
			}

			WinnerHighlightLeft.SetActive(_result == MatchManager.Result.Victory);
			WinnerHighlightRight.SetActive(_result == MatchManager.Result.Defeat);

			// Reward, title and button-text handling runs only for multiplayer settings; other
			// settings still get the score, avatars and animations below.
			if (_matchManager.Settings is MultiplayerLevelSettings)
			{
				_lvlSettings = _matchManager.Settings as MultiplayerLevelSettings;
				var league = MultiplayerLeaguesManager.Instance.GetMultiplayerLeague(_lvlSettings.SeasonID);
				_MPMatch = league.GetMultiplayerLeagueArena(_lvlSettings.MatchID);				

				// Tournament matches skip reward rolling entirely, and both reward panels are
				// hidden a few lines below.
				if (!_matchManager.IsTournament)
				{
					UpdateObjectives(_result);
				}

				if (CrownsLeft)
				{
					CrownsLeft.SetActive(!_matchManager.IsTournament);
				}
				if(CrownsRight)
				{
					CrownsRight.SetActive(!_matchManager.IsTournament);
				}
				if (TokensLeft)
				{
					TokensLeft.SetActive(_matchManager.IsTournament);
				}
				if (TokensRight)
				{
					TokensRight.SetActive(_matchManager.IsTournament);
				}
				if (ShopButtonOnTournamentDefeat)
				{
					ShopButtonOnTournamentDefeat.gameObject.SetActive(_matchManager.IsTournament && _result == MatchManager.Result.Defeat);
				}
				if (_matchManager.IsTournament)
				{
					RewardsDisplay.gameObject.SetActive(false);
					DefeaRewardDisplay.gameObject.SetActive(false);
				}

				if (_result == MatchManager.Result.Victory) // victory
				{
					if (TrainerToggler != null)
					{
						TrainerToggler.State = true;
					}

					// Refreshes campaign progress, then asks for the match that follows this one.
					// If the same season and match come back, there is no further match and
					// _nextMatchAvailable becomes false; progress is saved if needed afterwards.
					SoccerCampaignsManager.Instance.RefreshLatestMatchProperties();
					SoccerCampaignsManager.Instance.GetNextMatch(_lvlSettings.SeasonID, _lvlSettings.MatchID,
						out _nextCampaignID, out _nextMatchID);

					_nextMatchAvailable = !(_lvlSettings.SeasonID == _nextCampaignID &&
											_lvlSettings.MatchID == _nextMatchID);

					SoccerCampaignsManager.Instance.SaveIfNeeded();

					if (Particles != null)
					{
						Particles.SetActive(true);
					}
					if (TitleLocalize != null)
					{
						TitleLocalize.Term = VictoryTerm.Term;
					}
					if (ContinueButtonLocalize != null)
					{
						ContinueButtonLocalize.Term =
							_claimableRewardAtCampaign != null
								? ClaimableRewardBtnTerm.Term
								: NextMatchBtnTerm.Term;
					}
					if (CountDownLocalize != null)
					{
						CountDownLocalize.Term
							= _claimableRewardAtCampaign != null
								? ClaimableRewardTerm.Term
								: NextMatchTerm.Term;
					}

					// A league win does not call DoAfterAnimation here; it waits for the rewards
					// display's animation signal subscribed in OnWindowOpened.
					if (_matchManager.IsTournament) //dont wait with animation for tournament
					{
						DoAfterAnimation();
					}
				}
				else
				{
					if (TrainerToggler != null)
					{
						TrainerToggler.State = false;
					}
					if (Particles != null)
					{
						Particles.SetActive(false);
					}
					if (TitleLocalize != null)
					{
						TitleLocalize.Term = DefeatTerm.Term;
					}
					if (ContinueButtonLocalize != null)
					{
						ContinueButtonLocalize.Term =
							_claimableRewardAtCampaign != null
								? ClaimableRewardBtnTerm.Term
								: NextMatchBtnTerm.Term;
					}

					// A defeat has no reward animation to wait for, so buttons are revealed
					// straight away.
					DoAfterAnimation();
				}

				// Stats are saved and achievements checked once per open, after the result has
				// been handled.
				GlobalData.StatsDS.Save();
			}

			if (LeftPlayerAvatar != null)
			{
				LeftPlayerAvatar.SetPlayer(GlobalData.CampaignGlobalData.SelectedCharacter);
				// Turning the avatar off and on after SetPlayer makes Unity run its disable and
				// enable callbacks again with the new character.
				LeftPlayerAvatar.gameObject.SetActive(false);
				LeftPlayerAvatar.gameObject.SetActive(true);
			}
			if (RightPlayerAvatar != null)
			{
				RightPlayerAvatar.SetPlayer(MultiplayerData.CurrentOpponent.Character);
				RightPlayerAvatar.gameObject.SetActive(false);
				RightPlayerAvatar.gameObject.SetActive(true);
			}
			// The left avatar is always the local player. A victory makes the left avatar happy
			// and the right one sad, and a defeat does the reverse.
			var victoryAnimator = (_result == MatchManager.Result.Victory) ? LeftPlayerAvatarAnimator : RightPlayerAvatarAnimator;
			var defeatAnimator = (_result == MatchManager.Result.Victory) ? RightPlayerAvatarAnimator : LeftPlayerAvatarAnimator;

			if (victoryAnimator != null)
			{
				victoryAnimator.SetTrigger(_animateHappy);
			}
			if (defeatAnimator != null)
			{
				defeatAnimator.SetTrigger(_animateSad);
			}
		}

		#endregion

		#region GUI

		private void OnPlayersClicked()
		{		
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);			
			CloseWindow(null, windowReturnData =>
			{
				ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
			});
		}
		
		/// <summary>
		/// Closes the window with the album screen as its destination and opens the shop on the
		/// offers tab right away, without waiting for the close callback.
		/// </summary>
		private void OnShopClicked()
		{
			CloseWindow(null, windowReturnData =>
			{
				ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
			});
			WindowExt.ShowShop(NewShopWindowController.Tab.Offers);
		}

		#endregion GUI

		#region Logic
		/// <summary>
		/// Runs only for league matches. On a win it rolls the rewards, picks a chest, stores the
		/// chest on PlayFab and unlocks the cards; on a loss it only swaps the panels.
		/// </summary>
		private void UpdateObjectives(MatchManager.Result result)
		{
			if (result == MatchManager.Result.Victory)
			{
				if(DefeaRewardDisplay != null)
				{
					DefeaRewardDisplay.SetActive(false);
				}

				if (RewardsDisplay != null)
				{
					// Fresh lists are made on every win so an earlier open's rewards are not
					// credited again; GenerateRewards fills them by reference.
					_cardRewards = new List<CharacterCardAmount>();
					_currencyRewards = new List<CurrencyAmount>();

					var league = MultiplayerLeaguesManager.Instance.GetMultiplayerLeague(_lvlSettings.SeasonID);

					//get currency rewards
					league.MatchReward.ConditionalReward.GenerateRewards(ref _currencyRewards, ref _cardRewards);

					//add chest to inventory
					Truhla chestSlot = null;
					Chest selectedChest = null;
					ChestSlotID chestSlotID = ChestSlotID.Undefined;

					ChestProbability cp = null;
					// The chest depends on progress. The first wins, with MatchesWonMultiplayer up
					// to 2, get the tutorial chest. After that, onboarding chests are given while
					// total wins stay within the configured limit, and then the league's random
					// table decides. With a limit of 10, a player with 5 multiplayer and 8 total
					// wins gets an onboarding chest.
					if (GlobalData.StatsData.MatchesWonMultiplayer <= 2)
					{
						cp = new ChestProbability() {ChestID = ChestID.Tutorial, ChestSecondaryID = ChestSecondaryID.Worst};
					}
					else if (GlobalData.StatsData.MatchesWonTotal <= GlobalData.ApplicationDataLoaded.OnboardingChestsUntilMatchesWon)
					{
						cp = new ChestProbability() { ChestID = ChestID.Onboarding, ChestSecondaryID = ChestSecondaryID.Base };
					}
					else
					{
						cp = league.RandomChestDefinition.PickChest();
					}

					// The chest is sent to PlayFab only when a free chest slot exists. Otherwise
					// it is still passed to the display, which is told it was not stored.
					if (cp != null && cp.ChestID != ChestID.Undefined)
					{
						selectedChest = SoccerCurrency.SoccerInstance.GetChest(cp.ChestID, cp.ChestSecondaryID);
						chestSlot = GlobalData.TruhlyData.GetFreeSlot();
						chestSlotID = GlobalData.TruhlyData.GetFreeChestSlot();

						if (chestSlotID != ChestSlotID.Undefined)
						{
							PlayfabManager.Instance.AddChestToPlayer(chestSlotID, cp.ChestID);
						}
					}
					
					// With no currency rewards, the display is not set and no cards are unlocked,
					// even if cards or a chest were rolled.
					if (_currencyRewards.Count > 0)
					{

						//multiply coins with current multiplier
						var coins = _currencyRewards.FindAll(r => r.ID == CurrencyID.Coins);
						foreach (var coin in coins)
						{
							// Coins are multiplied in place only when the multiplier is above 1,
							// so 50 coins at x3 become 150. This changed value is also what
							// DoAfterAnimation later credits.
							if (GlobalData.ApplicationData.CoinsMultiplier > 1)
							{
								coin.Value *= GlobalData.ApplicationData.CoinsMultiplier;
							}
						}

						//setup cards display
						RewardsDisplay.SetRewards(_currencyRewards, _cardRewards, GlobalData.ApplicationDataLoaded.XPPerWin, selectedChest,
							chestSlotID != ChestSlotID.Undefined);

						//we now add cards here
						ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>.UnlockAndAddCards(_cardRewards);
					}
				}
			}
			else
			{
				// On a defeat only the defeat panel shows.
				if (DefeaRewardDisplay != null)
				{
					DefeaRewardDisplay.SetActive(true);
				}

				if (RewardsDisplay != null)
				{
					RewardsDisplay.gameObject.SetActive(false);
				}
			}
		}

		void UpdateHistory()
		{
			string[] separateDigits = new[] { ":", "+" };
			string[] PlayerValues = (ScoreResults.CrownsDiffLeft.text.Split(separateDigits, StringSplitOptions.RemoveEmptyEntries));
			string[] OpponentValues = (ScoreResults.CrownsDiffRight.text.Split(separateDigits, StringSplitOptions.RemoveEmptyEntries));

		}

		#endregion

		#region Animation events
		/// <summary>
		/// Unsubscribes before acting, so a repeated signal cannot credit the rewards twice.
		/// </summary>
		private void OnRewardsAnimationComplete()
		{
			RewardsDisplay.OnAnimationDoneSignal.RemoveListener(OnRewardsAnimationComplete);
			DoAfterAnimation();
		}
		#endregion

		#region more logic
		private void StartContinueCoroutine()
		{
			_currentCoroutine = StartCoroutine(ContinueCoroutine());
		}

		/// <summary>
		/// Does nothing when no countdown is running, so the click, offer and countdown handlers
		/// can all call it.
		/// </summary>
		private void StopContinueCoroutine()
		{
			if (_currentCoroutine != null)
			{
				StopCoroutine(_currentCoroutine);
				_currentCoroutine = null;
			}
		}

		/// <summary>
		/// Waits ContinueTime one-second window intervals, then clears its handle before calling
		/// OnContinueClicked, so the stop inside that handler finds nothing left to stop.
		/// </summary>
		private IEnumerator ContinueCoroutine()
		{
			int remainingTime = ContinueTime;

			while (remainingTime > 0)
			{
				remainingTime--;
				yield return new WaitForSecondsWindow(this, 1.0f);
			}

			_currentCoroutine = null;
			OnContinueClicked();
		}
		#endregion

		/// <summary>
		/// Reveals the next button and waits for its appear animation. The special offer button
		/// follows only while the offer reward timer runs, and then the rate-app window may open.
		/// </summary>
		private IEnumerator ShowButtonsAfterVictory()
		{
			yield return StartCoroutine(ShowButton(NextButton));

			if (OfferManager.Instance.RewardTimerRunning)
			{
				yield return StartCoroutine(ShowButton(SpecialOfferButton));
			}

			bool rateAppShown = false;
			if (_result == MatchManager.Result.Victory)
			{
				rateAppShown = RateAppUtils.OpenWindowIfAppropriate();
			}

            if (rateAppShown)
            {
                yield break;
            }
        }

		private IEnumerator AfterLoosingDelay(float lenght)
		{
			yield return new WaitForSecondsRealtime(lenght);

			DoAfterAnimation();
		}

		/// <summary>
		/// Same sequence as after a victory, but never offers the rate-app window.
		/// </summary>
		private IEnumerator ShowButtonsAfterLoosing()
		{
			yield return StartCoroutine(ShowButton(NextButton));

			if (OfferManager.Instance.RewardTimerRunning)
			{
				yield return StartCoroutine(ShowButton(SpecialOfferButton));
			}
		}

		/// <summary>
		/// Activates the button. If it has an Animator, it then waits in real time for the length
		/// of that Animator's current state on layer 0, so time scale does not delay the next
		/// button.
		/// </summary>
		private IEnumerator ShowButton(UnityEngine.UI.Button btn)
		{
			if (btn != null)
			{
				btn.gameObject.SetActive(true);

				if (btn.GetComponent<Animator>() != null)
				{
					yield return new WaitForSecondsRealtime(
						btn.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
				}
			}
		}

		/// <summary>
		/// A win reports the daily quest to PlayFab. For players with up to three multiplayer wins
		/// a tutorial step is logged: the second-match step at exactly 2 wins, the third-match step
		/// otherwise.
		/// </summary>
		private void OnContinueClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

			if (_result == MatchManager.Result.Victory)
			{
				PlayfabManager.Instance.AfterMatchDailyQuest();
			}

			if (GlobalData.StatsData.MatchesWonMultiplayer <= 3)
			{
				if (GlobalData.StatsData.MatchesWonMultiplayer == 2)
				{
					FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._2_3_match2Continue);
				}
				else
				{
					FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._5_3_match3Continue);
				}
			}

			StopContinueCoroutine();

			// When no offer reward timer is running, a newly available offer opens first, and the
			// flow comes back through HandleGameEvent. Otherwise, or when no offer exists, the
			// window continues directly.
			if (!OfferManager.Instance.RewardTimerRunning)
			{
				var ppack = OfferManager.Instance.GetNewActualOffer();
				if (ppack != null)
				{
					WindowManager.Instance.OpenWindow(WindowID.SpecialOffer, GetOpenedWindowDetail(),
						ppack);
				}
				else
				{
					ProceedContinue();
				}
			}
			else
			{
				ProceedContinue();
			}
		}

		private void OnCloseWheel(WindowDetail returned, object obj)
		{
			ProceedContinue();
		}

		/// <summary>
		/// Stops the auto-continue countdown and hides its text while the player looks at the
		/// offer.
		/// </summary>
		private void OnSpecialOfferClicked()
		{
			CountDownLocalize.gameObject.SetActive(false);
			StopContinueCoroutine();
		}

		/// <summary>
		/// Shows an ad, then closes the window. Tournaments return to the championship screen;
		/// other matches go to the main screen with the next campaign ID, which is null after a
		/// defeat.
		/// </summary>
		private void ProceedContinue()
		{
			ShowAd();

			MultiplayerLevelSettings lvlSettings = null;
			if (_matchManager.Settings is MultiplayerLevelSettings)
			{
				lvlSettings = _matchManager.Settings as MultiplayerLevelSettings;
			}

			if (_matchManager.IsTournament)
			{
				CloseWindow(null, windowReturnData =>
				{
					ScreenMgr.ChangeScreen(ScreenIDs.CHAMPIONSHIP_SCREEN);
				});
			}
			else
			{
				CloseWindow(null, windowReturnData =>
				{
					ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN, _nextCampaignID);
				});
			}
		}

		/// <summary>
		/// Once the window has closed, the pre-level window opens on the root with the stored level
		/// settings when _openBeforeLevel is set.
		/// </summary>
		protected internal override void OnWindowClosed()
		{
			base.OnWindowClosed();

			if (_openBeforeLevel)
			{
				WindowMgr.OpenWindowOnRoot(WindowID.PreLevelWindow, _lvlSettings);
			}
		}

		/// <summary>
		/// Lets other objects halt the auto-continue countdown, with the same effect as pressing
		/// the offer button.
		/// </summary>
		public void StopCountdown()
		{
			CountDownLocalize.gameObject.SetActive(false);
			StopContinueCoroutine();
		}
	}
}

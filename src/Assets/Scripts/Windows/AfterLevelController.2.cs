using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.ExternalAssets.DorlaVia.EditorUtils.EditorAtributes;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Graphic.Animation;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Graphic.UI;
using Assets.Scripts.HUD;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Utils.I2Utils;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core.Graphic;

namespace Assets.Scripts.Windows
{
	/// <summary>
	/// Results window for a finished match. PrepareToOpenWindow resets and then fills the view.
	/// DoAfterAnimation reveals the buttons and credits coins for campaign wins.
	/// </summary>
	public class AfterLevelController : PuppetBaseWindowController
	{
		[Space(10f)]
		public CardRewardsDisplay RewardsDisplay;
		public GameObject DefeaRewardDisplay;
		public Text RewardsText;

		public AfterLevelBonusDisplay AfterLevelBonusDisplay;
		public MatchTeamSlotsController MatchTeamSlotsController;
		public ToggleGameObject TrainerToggler;
		public GameObject WinnerHighlightLeft;
		public GameObject WinnerHighlightRight;
		public Text OpponentNameText;
		public string OpponentIDstring;
		public GameObject CrownsLeft;
		public GameObject CrownsRight;
		public GameObject TokensLeft;
		public GameObject TokensRight;
		public Image LeftPlayerFlag;
		public Text LeftPlayerFlagText;
		public Image RightPlayerFlag;
		public Text RightPlayerFlagText;
		public MatchResultsDisplay ScoreResults;
		public AfterLevelTournamentTokensDisplay TokensDisplay;
		[Header("Buttons")]
		public Button NextButton;
		public Button ClaimBtn;
		public Image IconCurrency;
		public Button SpecialOfferButton;
		public Button AlbumBtn;
		public Button ShopBtn;
		public Button ShopButtonOnTournamentDefeat;
		[Header("Window title")]
		public Text ScoreText;
		public Text LevelText;
		public Localize TitleLocalize;
		public I2ColoredTermSelector VictoryTerm;
		public I2ColoredTermSelector DrawTerm;
		public I2ColoredTermSelector DefeatTerm;

        [Header("Continue CountDown")]
		public Localize ContinueButtonLocalize;
		public Localize CountDownLocalize;
		public Text CountDownNumberText;
		public int ContinueTime = 9;
		[Header("Continue Localization")]
		public I2TermSelector NextMatchTerm;
		public I2TermSelector NextMatchBtnTerm;
		public I2TermSelector RestartMatchTerm;
		public I2TermSelector RestartMatchBtnTerm;
		public I2TermSelector ClaimableRewardTerm;
		public I2TermSelector ClaimableRewardBtnTerm;
		[Header("Particles")]
		public GameObject Particles;

		private StringBuilder _strBuilder;
		private MatchManager _matchManager;
		private string _nextCampaignID;
		private string _nextMatchID;
		[SerializeField, DisableInInspector]
		private List<CurrencyAmount> _currencyRewards;
		private List<CardAmount> _cardRewards;
		private MatchManager.Result _result;
		private string _claimableRewardAtCampaign;
		private CampaignLevelSettings _lvlSettings;
		private MultiplayerArena _match;
		private Coroutine _currentCoroutine;
		private bool _nextMatchAvailable;
		private bool _openBeforeLevel;

		protected override void Awake()
		{
			base.Awake();
			_strBuilder = new StringBuilder(6);
		}

		/// <summary>
		/// Listeners are added on enable and removed on disable, so re-enabling never stacks
		/// duplicate handlers.
		/// </summary>
		private void OnEnable()
		{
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

		private void OnDisable()
		{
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

		public override void OnGameEvent(string eventID, out bool stopPropagation, object param = null)
		{
			// Every event is marked as handled here, including those this window ignores.
			stopPropagation = true;
			if (eventID == SpecialOfferWindowController.SpecialOfferEventID)
			{
				// param is cast directly, so a non-string payload throws InvalidCastException.
				string returnScreenID = (string)param;
				ScreenID screenID = ScreenUtils.ScreenIDToEnum(returnScreenID);
				if (screenID != ScreenID.Undefined)
				{
					// The screen change runs in the close callback, after the window has closed.
					CloseWindow(null, delegate
					{
						ScreenMgr.ChangeScreen(ScreenUtils.ToStringID(screenID), new object[0]);
					});
				}
				else
				{
					// An unrecognised screen ID falls back to the normal continue flow.
					ProceedContinue();
				}
			}
		}

		public void DoAfterAnimation()
		{
			if (_result == MatchManager.Result.Victory)
			{
				if (!_matchManager.IsTournament)
				{
					// The coin entries in _currencyRewards already carry the multiplier from
					// UpdateObjectives, so the credited amount matches the displayed amount.
					// Tournament wins credit nothing here.
					Currency.Instance.AddCurrencies(_currencyRewards, true, false);
				}
				StartCoroutine(ShowButtonsAfterVictory());
			}
			else
			{
				StartCoroutine(ShowButtonsAfterLoosing());
			}
		}

		protected internal override void PrepareToOpenWindow(object context)
		{
			// The context is expected to be the MatchManager of the finished match, and
			// SetupWindow reads everything from it.
			_matchManager = (context as MatchManager);
			OpponentIDstring = MultiplayerData.CurrentOpponent.PlayfabID;
			if (_matchManager != null && OpponentNameText != null)
			{
				OpponentNameText.text = MultiplayerData.CurrentOpponent.Name;
			}
			else
			{
				if (_matchManager == null)
				{
					Debug.LogError("Match manager is not in context", null);
				}
				if (OpponentNameText == null)
				{
					Debug.LogError("OpponentNameText is not assigned", null);
				}
				if (OpponentIDstring == null)
				{
					Debug.LogError("OpponentIDText is not assigned", null);
				}
			}

			// Flags load from Resources by country code. With no matching sprite, the image keeps
			// its previous sprite and the code is shown as text.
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
			// Reset must come first: Setup only turns things on, while Reset hides the buttons and
			// clears next-match IDs left over from the previous opening.
			ResetWindow();
			SetupWindow();
		}

		protected internal override void OnWindowOpened()
		{
			base.OnWindowOpened();
			// Subscribed on every opening and removed in OnRewardsAnimationComplete.
			RewardsDisplay.OnAnimationDoneSignal.AddListener(new Action(OnRewardsAnimationComplete));
			RewardsDisplay.ChestInteractable = true;
			GlobalAnalytics.LogNewScreen(WindowID.AfterLevelWindow.ToString(), PuppetScreenClass.Gameplay);
		}

		private void ResetWindow()
		{
			_nextCampaignID = null;
			_nextMatchID = null;
			_openBeforeLevel = false;
			if (RewardsDisplay != null)
			{
				// Reactivated because the defeat and tournament paths turn it off.
				RewardsDisplay.gameObject.SetActive(true);
			}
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
			bool chestReceived = false;
			int coinsReceived = 0;
			if (AfterLevelBonusDisplay != null)
			{
				AfterLevelBonusDisplay.RewardAndDisplayBonus(_matchManager.ScoreLeft, _matchManager.PowerUpManager.LeftPlayerPowerUpsCollected, _matchManager.SaveBonusReceived, _matchManager.HitBonusReceived, _matchManager.PowerUpManager.LeftPlayerAbilityUsed);
			}
			if (ScoreText != null)
			{
				ScoreText.text = $"{_matchManager.ScoreLeft}:{_matchManager.ScoreRight}";
			}
			// A draw counts as a defeat. For example, 1:1 takes the Defeat branch.
			if (_matchManager.ScoreLeft > _matchManager.ScoreRight)
			{
				_result = MatchManager.Result.Victory;
			}
			else
			{
				_result = MatchManager.Result.Defeat;
			}
			WinnerHighlightLeft.SetActive(_result == MatchManager.Result.Victory);
			WinnerHighlightRight.SetActive(_result == MatchManager.Result.Defeat);
			GlobalData.StatsData.ReceivedGoals += _matchManager.ScoreRight;
			GlobalData.StatsData.ScoredGoals += _matchManager.ScoreLeft;
			MatchTeamSlotsController.InitializeFromPlayerControllers(_matchManager.PlayerLeftController, _matchManager.PlayerRightController);
			// The result branches, the stats save and the match analytics below all run only for
			// campaign settings.
			if (_matchManager.Settings is CampaignLevelSettings)
			{
				_lvlSettings = (_matchManager.Settings as CampaignLevelSettings);
				MultiplayerLeague multiplayerLeague = MultiplayerLeaguesManager.Instance.GetMultiplayerLeague(_lvlSettings.SeasonID);
				_match = multiplayerLeague.GetMultiplayerLeagueArena(_lvlSettings.MatchID);
				if (LevelText != null)
				{
					LevelText.text = "Level " + _match.LevelNumber;
				}

				// Tournament matches skip every reward, so coinsReceived and chestReceived stay at
				// their defaults for analytics.
				if (!_matchManager.IsTournament)
				{
					UpdateObjectives(_result, out coinsReceived, out chestReceived);
				}

				// Tokens replace crowns for tournaments.
				TokensDisplay.gameObject.SetActive(_matchManager.IsTournament);
				if (CrownsLeft)
				{
					CrownsLeft.SetActive(!_matchManager.IsTournament);
				}
				if (CrownsRight)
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
					ShopButtonOnTournamentDefeat.gameObject.SetActive(_matchManager.IsTournament && (_result == MatchManager.Result.Defeat));
				}
				// Tournament results show no card or defeat rewards.
				if (_matchManager.IsTournament)
				{
					RewardsDisplay.gameObject.SetActive(false);
					DefeaRewardDisplay.gameObject.SetActive(false);
				}

				if (_result == MatchManager.Result.Victory)
				{
					if (TrainerToggler != null)
					{
						TrainerToggler.State = true;
					}

					// Refresh, next-match lookup and save are kept in this order.
					MultiplayerLeaguesManager.Instance.RefreshLatestMatchProperties();
					MultiplayerLeaguesManager.Instance.GetNextMatch(_lvlSettings.SeasonID, _lvlSettings.MatchID, out _nextCampaignID, out _nextMatchID);
					// The lookup hands back the current season and match IDs when nothing follows,
					// and only then is a next match unavailable.
					_nextMatchAvailable = !(_lvlSettings.SeasonID == _nextCampaignID && _lvlSettings.MatchID == _nextMatchID);
					MultiplayerLeaguesManager.Instance.SaveIfNeeded();

					if (Particles != null)
					{
						Particles.SetActive(true);
					}
					if (TitleLocalize != null)
					{
						TitleLocalize.Term = VictoryTerm.Term;
					}
					if (ScoreText != null)
					{
						VictoryTerm.UpdateColor(ScoreText);
					}

					// Button and countdown texts switch to the claimable-reward terms when any
					// season has a claimable reward. ShowButtonsAfterVictory recomputes this
					// value.
					ASeason rewardAtSeason = MultiplayerLeaguesManager.Instance.GetSeasonWithClaimableReward();
					_claimableRewardAtCampaign = (rewardAtSeason != null) ? rewardAtSeason.SeasonName : null;
					if (ContinueButtonLocalize != null)
					{
						ContinueButtonLocalize.Term = ((_claimableRewardAtCampaign != null) ? ClaimableRewardBtnTerm.Term : NextMatchBtnTerm.Term);
					}
					if (CountDownLocalize != null)
					{
						CountDownLocalize.Term = ((_claimableRewardAtCampaign != null) ? ClaimableRewardTerm.Term : NextMatchTerm.Term);
					}
					// A tournament win has no reward animation to wait for, so the buttons appear
					// now. A campaign win waits for OnRewardsAnimationComplete.
					if (_matchManager.IsTournament)
					{
						DoAfterAnimation();
					}
				}
				else //Defeat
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
					if (ScoreText != null)
					{
						DefeatTerm.UpdateColor(ScoreText);
					}

					ASeason rewardAtSeason = MultiplayerLeaguesManager.Instance.GetSeasonWithClaimableReward();
					_claimableRewardAtCampaign = (rewardAtSeason != null) ? rewardAtSeason.SeasonName : null;
					if (ContinueButtonLocalize != null)
					{
						ContinueButtonLocalize.Term = ((_claimableRewardAtCampaign != null) ? ClaimableRewardBtnTerm.Term : NextMatchBtnTerm.Term);
					}
					// A defeat has no reward animation either, so the buttons are shown at once.
					DoAfterAnimation();
				}
				GlobalData.StatsDS.Save();
				AchievementsMgr.DoOnLevelEndAchievementsCheck();
				// The AI value is the midpoint of the first right card's dynamic mod range, sent
				// as a string. For example, 0.8 and 1.2 give "1". Times are truncated to whole
				// seconds.
				GlobalAnalytics.LogMatchEnd((int)_matchManager.CurrentTime, (int)_matchManager.AutoPlayTime, (_result == MatchManager.Result.Victory) ? "won" : "lost", _matchManager.ScoreLeft, _matchManager.ScoreRight, _matchManager.IsTournament, chestReceived, _matchManager.RevivesUsed, ((_lvlSettings.RightCard1Setup.AIPreset.MinDynamicMod + _lvlSettings.RightCard1Setup.AIPreset.MaxDynamicMod) / 2f).ToString(), _matchManager.ScoreLeft, _matchManager.ScoreRight, (int)_matchManager.PlayerRightController.TotalDamageTaken, (int)_matchManager.PlayerLeftController.TotalDamageTaken, _matchManager.PowerUpManager.LeftPlayerPowerUpsCollected, _matchManager.PowerUpManager.LeftPlayerDebuffsCollected, _matchManager.PowerUpManager.RightPlayerPowerUpsCollected, _matchManager.PowerUpManager.RightPlayerDebuffsCollected, coinsReceived, _matchManager.PowerUpManager.PlayerShieldDataProvider1.MaxShields, _matchManager.PowerUpManager.PlayerShieldDataProvider1.UsedShields, _matchManager.PowerUpManager.PlayerShieldDataProvider2.MaxShields, _matchManager.PowerUpManager.PlayerShieldDataProvider2.UsedShields);
			}
		}

		private void OnPlayersClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick, false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
			CloseWindow(null, delegate
			{
				ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN, new object[0]);
			});
		}

		private void OnShopClicked()
		{
			CloseWindow(null, delegate
			{
				ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN, new object[0]);
			});
			WindowExt.ShowShop(NewShopWindowController.Tab.Offers);
		}

		private void UpdateObjectives(MatchManager.Result result, out int coinsReceived, out bool chestReceived)
		{
			chestReceived = false;
			coinsReceived = 0;
			if (result == MatchManager.Result.Victory)
			{
				if (DefeaRewardDisplay != null)
				{
					DefeaRewardDisplay.SetActive(false);
				}

				if (RewardsDisplay != null)
				{
					_cardRewards = new List<CardAmount>();
					_currencyRewards = new List<CurrencyAmount>();
					MultiplayerLeague multiplayerLeague = MultiplayerLeaguesManager.Instance.GetMultiplayerLeague(_lvlSettings.SeasonID);
					multiplayerLeague.MatchReward.ConditionalReward.GenerateRewards(ref _currencyRewards, ref _cardRewards, true);
					Truhla truhla = null;
					Chest chest = null;
					ChestSlotID chestSlotID = ChestSlotID.Undefined;
					ChestProbability chestProbability = null;
					// When MatchesWon is 2 or 3, the tutorial chest is given in place of the
					// league's random pick.
					if (GlobalData.StatsData.MatchesWon == 2 || GlobalData.StatsData.MatchesWon == 3)
					{
						chestProbability = new ChestProbability
						{
							ChestID = ChestID.Tutorial,
							ChestSecondaryID = ChestSecondaryID.Worst
						};
					}
					else
					{
						chestProbability = multiplayerLeague.RandomChestDefinition.PickChest();
					}
					// A null pick or ChestID.Undefined means no chest. Without a free slot the
					// chest is still shown, flagged as not received, and logged as blocked.
					if (chestProbability != null && chestProbability.ChestID != ChestID.Undefined)
					{
						chest = SoccerCurrency.SoccerInstance.GetChest(chestProbability.ChestID, chestProbability.ChestSecondaryID);
						chestSlotID = GlobalData.TruhlyData.GetFreeChestSlot();
						if (chestSlotID != ChestSlotID.Undefined)
						{
							PlayfabManager.Instance.AddChestToPlayer(chestSlotID, chestProbability.ChestID, false, false, false, -1);
							chestReceived = true;
							GlobalAnalytics.LogChestInteraction("received_chest", chestProbability.ChestID.ToString(), false, 0);
						}
						else
						{
							GlobalAnalytics.LogChestInteraction("blocked", chestProbability.ChestID.ToString(), false, 0);
						}
					}
					RewardsDisplay.ClearRewards();
					// Cards are unlocked and the display is filled only when at least one currency
					// reward was generated.
					if (_currencyRewards.Count > 0)
					{
						List<CurrencyAmount> coinsRewards = _currencyRewards.FindAll((CurrencyAmount r) => r.ID == CurrencyID.Coins);
						foreach (CurrencyAmount currencyAmount in coinsRewards)
						{
							// The multiplier is applied only above 1. Because foreach changes the
							// shared list entries, the display and the later credit both see the
							// new value. For example, 50 coins with a multiplier of 2 become 100.
							if (GlobalData.ApplicationData.CoinsMultiplier > 1)
							{
								currencyAmount.Value *= GlobalData.ApplicationData.CoinsMultiplier;
							}
							// The cast to int drops any fraction from the analytics coin total.
							coinsReceived += (int)currencyAmount.Value;
						}
						RewardsDisplay.SetRewards(_currencyRewards, _cardRewards, chest, chestSlotID != ChestSlotID.Undefined);
						CardUtils.UnlockAndAddCards(_cardRewards, false);
					}
					if (RewardsText != null)
					{
						RewardsText.enabled = (_currencyRewards.Count > 0);
					}
				}
				else if (RewardsText != null)
				{
					RewardsText.enabled = false;
				}
			}
			else
			{
				if (DefeaRewardDisplay != null)
				{
					DefeaRewardDisplay.SetActive(true);
				}
				if (RewardsText != null)
				{
					RewardsText.enabled = false;
				}
				if (RewardsDisplay != null)
				{
					RewardsDisplay.gameObject.SetActive(false);
				}
			}
		}

		private void UpdateHistory()
		{
			string[] separator = {
				":",
				"+"
			};
			// For example, a score of "3:1" splits into "3" and "1", and crowns text "+12" gives
			// "12".
			string[] scoreParts = ScoreText.text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			string[] leftCrownsParts = ScoreResults.CrownsDiffLeft.text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			string[] rightCrownsParts = ScoreResults.CrownsDiffRight.text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			PlayfabManager.Instance.SetMatchesToHistory(scoreParts[0], scoreParts[1], leftCrownsParts[0], rightCrownsParts[0], OpponentNameText.text, OpponentIDstring);
		}

		private bool RequirementMet(StarRequirement requirement, MatchManager manager)
		{
			switch (requirement.RequirementType)
			{
				case StarRequirement.Requirement.MinScoredGoals:
					return manager.ScoreRight >= requirement.RequirementValue;
				case StarRequirement.Requirement.MaxOpponentGoals:
					return manager.ScoreLeft <= requirement.RequirementValue;
				case StarRequirement.Requirement.Win:
					return manager.ScoreLeft < manager.ScoreRight;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void OnRewardsAnimationComplete()
		{
			// Unsubscribe before acting, so a repeated signal can't run DoAfterAnimation and
			// credit coins twice.
			RewardsDisplay.OnAnimationDoneSignal.RemoveListener(new Action(OnRewardsAnimationComplete));
			DoAfterAnimation();
		}
		
		private void StartContinueCoroutine()
		{
			_currentCoroutine = StartCoroutine(ContinueCoroutine());
		}

		private void StopContinueCoroutine()
		{
			if (_currentCoroutine != null)
			{
				StopCoroutine(_currentCoroutine);
				_currentCoroutine = null;
			}
		}

		private IEnumerator ContinueCoroutine()
		{
			// The first number shown is ContinueTime - 1. With 9, the text counts 8 down to 0 and
			// continues after 9 seconds.
			int i = ContinueTime;
			while (i > 0)
			{
				i--;
				if (CountDownNumberText != null)
				{
					CountDownNumberText.text = i.ToString();
				}
				yield return new WaitForSecondsWindow(this, 1f);
			}
			// The field is cleared before OnContinueClicked so that its StopContinueCoroutine call
			// doesn't stop this running coroutine.
			_currentCoroutine = null;
			OnContinueClicked();
			yield break;
		}

		private IEnumerator ShowButtonsAfterVictory()
		{
			ASeason rewardAtSeason = MultiplayerLeaguesManager.Instance.GetSeasonWithClaimableReward();
			_claimableRewardAtCampaign = (rewardAtSeason != null) ? rewardAtSeason.SeasonName : null;
			yield return StartCoroutine(ShowButton(NextButton));
			if (OfferManager.Instance.RewardTimerRunning)
			{
				yield return StartCoroutine(ShowButton(SpecialOfferButton));
			}
			bool rateAppShown = false;
			if (_matchManager.ScoreRight + 2 <= _matchManager.ScoreLeft)
			{
				rateAppShown = RateAppUtils.OpenWindowIfAppropriate();
			}
			if (rateAppShown)
			{
				yield break;
			}
			yield break;
		}

		private IEnumerator AfterLoosingDelay(float lenght)
		{
			yield return new WaitForSecondsRealtime(lenght);
			DoAfterAnimation();
			yield break;
		}

		private IEnumerator ShowButtonsAfterLoosing()
		{
			yield return StartCoroutine(ShowButton(NextButton));
			if (OfferManager.Instance.RewardTimerRunning)
			{
				yield return StartCoroutine(ShowButton(SpecialOfferButton));
			}
			yield break;
		}

		private IEnumerator ShowButton(Button btn)
		{
			if (btn != null)
			{
				btn.gameObject.SetActive(true);
				if (btn.GetComponent<Animator>() != null)
				{
					// Waits for the length of the current animator state on layer 0 in real time,
					// so timeScale doesn't matter, and the buttons appear one after another.
					yield return new WaitForSecondsRealtime(btn.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
				}
			}
			yield break;
		}

		private void OnContinueClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick, false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
			// MatchesWon of 2 logs match2_continue. Any other value up to 3, including 0 and 1,
			// logs match3_continue.
			if (GlobalData.StatsData.MatchesWon <= 3)
			{
				if (GlobalData.StatsData.MatchesWon == 2)
				{
					GlobalAnalytics.LogTutorialStep(TutorialStep.match2_continue.ToString(), 3);
				}
				else
				{
					GlobalAnalytics.LogTutorialStep(TutorialStep.match3_continue.ToString(), 3);
				}
			}
			StopContinueCoroutine();
			// A new player (fewer than 3 wins, chest tutorial 6 not played) who loses restarts the
			// current match. The return skips the offer and interstitial steps. The settings cast
			// is direct, so a non-campaign match throws here.
			if (_result == MatchManager.Result.Defeat && GlobalData.StatsData.MatchesWon < 3 && !GlobalData.HintsData.ChestTutorial6Played)
			{
				MultiplayerLeaguesManager.Instance.GetCurrentMatch(out string campaignLevelGroup, out string matchName);

				CampaignLevelSettings campaignLevelSettings = (CampaignLevelSettings)MultiplayerLeaguesManager.Instance.GetMultiplayerLevelSettings(campaignLevelGroup, matchName);

				MultiplayerLeaguesManager.Instance.StartMatch(campaignLevelSettings);
				CloseWindow();
				return;
			}
			// If a special offer window opens, ProceedContinue isn't called here. The
			// SpecialOfferEventID event handled in OnGameEvent leads on from it.
			if (!OfferManager.Instance.RewardTimerRunning)
			{
				RewardPack actualOffer = OfferManager.Instance.GetNewActualOffer();
				if (actualOffer != null)
				{
					WindowManager.Instance.OpenWindow(WindowID.SpecialOfferWindow, GetOpenedWindowDetail(), actualOffer, null, null);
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

		private void OnSpecialOfferClicked()
		{
			// Stops the auto-continue so it can't fire while the offer is open.
			CountDownLocalize.gameObject.SetActive(false);
			StopContinueCoroutine();
		}

		private void ProceedContinue()
		{
			ShowAd();
			CampaignLevelSettings campaignLevelSettings = null;
			if (_matchManager.Settings is CampaignLevelSettings)
			{
				campaignLevelSettings = (_matchManager.Settings as CampaignLevelSettings);
			}
			if (_matchManager.IsTournament)
			{
				CloseWindow(null, delegate
				{
					ScreenMgr.ChangeScreen(ScreenIDs.TOURNAMENT_SCREEN, new object[0]);
				});
			}
			else
			{
				// After a defeat _nextCampaignID is null, because ResetWindow clears it and only
				// the victory branch sets it.
				CloseWindow(null, delegate
				{
					ScreenMgr.ChangeScreen(ScreenIDs.MULTIPLAYER_SCREEN, new object[]
					{
						_nextCampaignID
					});
				});
			}
		}

		protected internal override void OnWindowClosed()
		{
			base.OnWindowClosed();
			if (_openBeforeLevel)
			{
				WindowMgr.OpenWindow(WindowID.PreLevelWindow, null, _lvlSettings, null, null);
			}
		}
		private void ShowAd()
		{
			// Interstitials begin only once MatchesPlayed exceeds the threshold. For example, with
			// a threshold of 3 they start from the 4th match.
			if (GlobalData.StatsData.MatchesPlayed > MobileManager.Instance.MatchesPlayedForInterstitial)
			{
				MobileManager.Instance.ShowInterstitialIfReady();
			}
		}

		public void StopCountdown()
		{
			CountDownLocalize.gameObject.SetActive(false);
			StopContinueCoroutine();
		}
	}
}

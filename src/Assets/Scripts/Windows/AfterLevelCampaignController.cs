/*
 * Drives the results window for a finished campaign match. It takes the MatchManager and decides
 * victory or defeat from the score, then scores the level's star goals. It generates and scales
 * coin and card rewards, records newly earned stars and saves campaign progress.
 * PrepareToOpenWindow must run first, because it resets the window and fills in the state
 * (_result, _lvlSettings, _seasonMatch, rewards, next-match IDs) that every later callback reads.
 * After opening, DoAfterAnimation runs once the reward animation finishes on victory, or after an
 * animator-length delay on defeat. It pays coins on victory and reveals the buttons one by one,
 * whose handlers close the window and change screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Data.Offers;
using Assets.Scripts.Data.Cards;
using DorlaVia.Utils;
using Facebook.Unity;
using Assets.Scripts.Data;
using Assets.Scripts.Screens.LevelScreen;
using I2.Loc;
using Assets.Scripts.Utils.I2Utils;



namespace Assets.Scripts.Windows
{
	public class AfterLevelCampaignController : AfterLevelBaseController
	{
		[Space(10)]
		public AnimatedStarsDisplay StarsDisplay;
		public CardRewardsDisplay RewardsDisplay;
		/// <summary>
		/// Shown only on defeat, where it takes the place of RewardsDisplay; UpdateObjectives hides
		/// it again on victory.
		/// </summary>
		public GameObject DefeatRewardDisplay;
		public Animator ContainerAnimator;
		public Animator StarContainerAnimator;
		public AfterLevelBonusDisplay AfterLevelBonusDisplay;
        public ToggleGameObject TrainerToggler;

		[Header("Buttons")]
		public Button NextButton;
		public Button UpgradeButton;
        public Button ShopButton;
        public Button SpecialOfferButton;

		[Header("Window title")]
		public TextMeshProUGUI ScoreText;
		public TextMeshProUGUI LevelText;
		public Localize TitleLocalize;
		public I2ColoredTermSelector VictoryTerm;
		public I2ColoredTermSelector DrawTerm;
		public I2ColoredTermSelector DefeatTerm;

        [Header("Particles")]
        public GameObject Particles;

		[Header("Objectives")]
		public StarRequirementDisplay FirstStarRequirementDisplay;
		public StarRequirementDisplay SecondStarRequirementDisplay;
		public StarRequirementDisplay ThirdStarRequirementDisplay;

		private StringBuilder _strBuilder;
		private MatchManager _matchManager;
		/// <summary>
		/// Next season and match IDs, set only on victory by GetNextMatch and cleared by
		/// ResetWindow; ProceedContinue opens the map at _nextCampaignID only when both are
		/// non-null.
		/// </summary>
		private string _nextCampaignID;
		private string _nextMatchID;
		[SerializeField][DisableInInspector]
		private List<CurrencyAmount> _currencyRewards;
		private List<CharacterCardAmount> _cardRewards;
		private string _claimableRewardAtCampaign;
		private CampaignLevelSettings _lvlSettings;
		private SoccerMatch _seasonMatch;
		private Coroutine _currentCoroutine;
		/// <summary>
		/// Stars held before this match and stars earned now; comparing them decides whether the
		/// stored star count rises and whether coins are cut to a third.
		/// </summary>
		private int _previousStars;
		private int _currentStars;
		private bool _nextMatchAvailable;
		private bool _restartLevelOnWindowClosed;

		public int ContinueTime = 9;
        
		internal override void Awake()
		{
			base.Awake();
			_strBuilder = new StringBuilder(6); //6-digit number
		}

		/// <summary>
		/// Listeners are added here and removed in OnDisable in matching pairs, so enabling the
		/// window again does not stack duplicate handlers on a button.
		/// </summary>
		private void OnEnable()
		{
			if (NextButton != null)
				NextButton.onClick.AddListener(OnContinueClicked);
			if (UpgradeButton != null)
				UpgradeButton.onClick.AddListener(OnUpgradeClicked);
            if (ShopButton != null)
                ShopButton.onClick.AddListener(OnShopClicked);
            if (SpecialOfferButton != null)
                SpecialOfferButton.onClick.AddListener(OnSpecialOfferClicked);
		}

		private void OnDisable()
		{
			if (NextButton != null)
                NextButton.onClick.RemoveListener(OnContinueClicked);
			if (UpgradeButton != null)
				UpgradeButton.onClick.RemoveListener(OnUpgradeClicked);
			if (ShopButton != null)
                ShopButton.onClick.RemoveListener(OnShopClicked);
            if (SpecialOfferButton != null)
                SpecialOfferButton.onClick.RemoveListener(OnSpecialOfferClicked);
		}

		/// <summary>
		/// The special-offer parameter is a screen name string. A known screen closes this window
		/// and then switches to that screen, while one that maps to Undefined continues to the
		/// campaign map as Next would.
		/// </summary>
		public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            // Every event is consumed, including IDs this method does not handle.
            stopPropagation = true;
			if (eventID == SpecialOfferWindowController.SpecialOfferEventID)
            {
                String data = (String)param;
				ScreenID returnScreen = ScreenUtils.ScreenIDToEnum(data);
				if (returnScreen != ScreenID.Undefined)
				{
					CloseWindow(null, (windowReturnData) =>
					{
                        ScreenMgr.ChangeScreen(ScreenUtils.ToStringID(returnScreen));
					});
				}
				else
				{
					ProceedContinue();
				}
            }
        }           
        
		/// <summary>
		/// On victory it credits _currencyRewards, whose coin values UpdateObjectives already
		/// multiplied and possibly divided, then reveals the victory buttons; on defeat it reveals
		/// the defeat buttons instead.
		/// </summary>
		public void DoAfterAnimation()
		{
			if (_result == MatchManager.Result.Victory)
			{
				Currency.Instance.AddCurrencies(_currencyRewards, true);
				StartCoroutine(ShowButtonsAfterVictory());
			}
			else
			{
				StartCoroutine(ShowButtonsAfterLoosing());
			}
		}

		/// <summary>
		/// The context must be the MatchManager of the match just played, since any other type
		/// makes the cast throw. Reset comes first because setup then shows or hides parts for this
		/// particular result.
		/// </summary>
		protected internal override void PrepareToOpenWindow(object context)
		{
			//execute match and get statistics
			_matchManager = (MatchManager)context;

			ResetWindow();

			SetupWindow();
		}

		protected internal override void OnWindowOpened()
		{
			base.OnWindowOpened();

			// Stars animate from zero only for campaign victories; a defeat keeps the zero state
			// SetupWindow applied.
			if (_matchManager.Settings is CampaignLevelSettings && _result == MatchManager.Result.Victory)
			{
			    if (StarsDisplay != null)
			    {
			        StarsDisplay.AnimateFromTo(0, _currentStars);
			    }
			}

			// The handler removes itself when it fires and then hands over to DoAfterAnimation.
			RewardsDisplay.OnAnimationDoneSignal.RemoveListener(OnRewardsAnimationComplete);
			RewardsDisplay.OnAnimationDoneSignal.AddListener(OnRewardsAnimationComplete);
			RewardsDisplay.ChestInteractable = true;

			MatchStarsChecker.CheckMatchStars();
		}

		private void ResetWindow()
		{
			//to force next animation when opening window again with Restart trigger
			ContainerAnimator.SetTrigger("Restart");
			StarContainerAnimator.SetTrigger("Restart");

			// Cleared so a defeat, which never calls GetNextMatch, does not reuse IDs from an
			// earlier victory when ProceedContinue picks the map to open.
			_nextCampaignID = null;
			_nextMatchID = null;
			_restartLevelOnWindowClosed = false;

			if (RewardsDisplay != null)
				RewardsDisplay.gameObject.SetActive(true);
			
			// All buttons start hidden; ShowButton reveals them in sequence after the result
			// animation.
			if (NextButton != null)
				NextButton.gameObject.SetActive(false);
			if (UpgradeButton != null)
				UpgradeButton.gameObject.SetActive(false);
			if (ShopButton != null)
                ShopButton.gameObject.SetActive(false);
            if (SpecialOfferButton != null)
                SpecialOfferButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Only campaign level settings get stars, rewards, a title and the follow-up flow; any
		/// other settings leave only _result set.
		/// </summary>
		private void SetupWindow()
		{
			bool stopWatch = false;
			int coins = 0;

			// Only a strictly higher left score wins, so a 2-2 draw takes the defeat path and
			// shows the defeat title.
			if (_matchManager.ScoreLeft > _matchManager.ScoreRight)
			{
				_result = MatchManager.Result.Victory;
			}
			else
			{
				_result = MatchManager.Result.Defeat;
			}

			if (_matchManager.Settings is CampaignLevelSettings)
			{
				_lvlSettings = _matchManager.Settings as CampaignLevelSettings;

			    if (StarsDisplay != null)
			    {
			        StarsDisplay.SetContinuousToggledState(0);
			    }

			    // The season match is kept so UpdateObjectives can write newly earned stars to it.
			    SoccerSeason season = SoccerCampaignsManager.Instance.GetSoccerSeason(_lvlSettings.SeasonID);
				_seasonMatch = season.GetSoccerSeasonMatch(_lvlSettings.MatchID);

				if (LevelText != null)
					LevelText.text = "Level " + _seasonMatch.LevelNumber;

				// Runs before the result branch, so stars are already written to the season match
				// before SaveIfNeeded is called below.
				UpdateObjectives(_result, out coins, out stopWatch);

				if (_result == MatchManager.Result.Victory)
				{
					if (TrainerToggler != null)
					{
						TrainerToggler.State = true;
					}

					SoccerCampaignsManager.Instance.RefreshLatestMatchProperties();
					SoccerCampaignsManager.Instance.GetNextMatch(_lvlSettings.SeasonID, _lvlSettings.MatchID, out _nextCampaignID, out _nextMatchID);
					// When there is no later match, GetNextMatch hands back the same IDs: for
					// season S and match M, getting S and M again leaves this false.
					_nextMatchAvailable = _lvlSettings.SeasonID != _nextCampaignID || _lvlSettings.MatchID != _nextMatchID;
					SoccerCampaignsManager.Instance.SaveIfNeeded();
					
					if (Particles != null)
                    {
                        Particles.SetActive(true);
                        Particles.GetComponent<ParticleSystem>().Play();
                    }

					if (TitleLocalize != null)
						TitleLocalize.Term = VictoryTerm.Term;
					if (ScoreText != null)
						VictoryTerm.UpdateColor(ScoreText);
					ASeason claimable = SoccerCampaignsManager.Instance.GetSeasonWithClaimableReward();
					_claimableRewardAtCampaign = claimable != null ? claimable.SeasonName : null;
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
						TitleLocalize.Term = DefeatTerm.Term;
					if (ScoreText != null)
						DefeatTerm.UpdateColor(ScoreText);
					ASeason claimable = SoccerCampaignsManager.Instance.GetSeasonWithClaimableReward();
					_claimableRewardAtCampaign = claimable != null ? claimable.SeasonName : null;

					// Defeat has no reward animation to wait for, so the follow-up waits for the
					// current state length of the animator above the stars display; without a
					// stars display the buttons appear at once.
					if (StarsDisplay != null)
					{
						float endTime = StarsDisplay.GetComponentInParent<Animator>().GetCurrentAnimatorStateInfo(0).length;
						StartCoroutine(AfterLoosingDelay(endTime));
					}
					else
					{
						DoAfterAnimation();	
					}
				}
			}
		}

		/// <summary>
		/// On victory the win gives the first star and each met preset requirement adds one, for
		/// one to three stars; on defeat all three goals show as unmet and no rewards are built.
		/// chestReceived is always false, and coinsReceived sums the final coin values.
		/// </summary>
		private void UpdateObjectives(MatchManager.Result result, out int coinsReceived, out bool chestReceived)
		{
			// Obtaining match results and setting them in UI

			chestReceived = false;
			coinsReceived = 0;
			if (result == MatchManager.Result.Victory)
			{
			    if (DefeatRewardDisplay != null)
			    {
			        DefeatRewardDisplay.SetActive(false);
			    }

				int stars = 1;
				// RequirementMet accepts only Win, which holds here. With a preset, a victory
				// therefore yields three stars, and without one it yields one.
				bool isRequirement1Achieved = _lvlSettings.MatchStarsPreset != null && RequirementMet(_lvlSettings.MatchStarsPreset.Requrement1, _matchManager);
				bool isRequirement2Achieved = _lvlSettings.MatchStarsPreset != null && RequirementMet(_lvlSettings.MatchStarsPreset.Requrement2, _matchManager);
				if (_lvlSettings.MatchStarsPreset != null)
				{
					if (isRequirement1Achieved)
						stars++;
					if (isRequirement2Achieved)
						stars++;
				}

				bool isFirstStarNotUnlocked = _lvlSettings.UnlockedStars < 1;
				bool isSecondStarNotUnlocked = _lvlSettings.UnlockedStars < 2 && stars >= 2;
				bool isThirdStarNotUnlocked = _lvlSettings.UnlockedStars < 3 && stars >= 3;


				if (FirstStarRequirementDisplay != null)
					FirstStarRequirementDisplay.Setup(StarRequirement.Requirement.Win, null, true);

			    // Without a preset the second and third goal rows are hidden, since there are no
			    // requirements to show.
			    if (_lvlSettings.MatchStarsPreset != null)
                {
					StarRequirement requirement = _lvlSettings.MatchStarsPreset.Requrement1;
					if (SecondStarRequirementDisplay != null)
					{
						SecondStarRequirementDisplay.gameObject.SetActive(true);
						SecondStarRequirementDisplay.Setup(requirement.RequirementType, requirement.RequirementValue.ToString(), isRequirement1Achieved);
					}
					requirement = _lvlSettings.MatchStarsPreset.Requrement2;
					if (ThirdStarRequirementDisplay != null)
					{
						ThirdStarRequirementDisplay.gameObject.SetActive(true);
						ThirdStarRequirementDisplay.Setup(requirement.RequirementType, requirement.RequirementValue.ToString(), isRequirement2Achieved);
					}
				}
			    else
			    {
			        if (SecondStarRequirementDisplay != null)
			            SecondStarRequirementDisplay.gameObject.SetActive(false);
			        if (ThirdStarRequirementDisplay != null)
			            ThirdStarRequirementDisplay.gameObject.SetActive(false);
			    }
			    
			    _previousStars = _lvlSettings.UnlockedStars;
			    _currentStars = stars;
			    // The stored count is only raised: a replay that earns equal or fewer stars leaves
			    // it unchanged.
			    if (_currentStars > _previousStars)
			    {
                    // The stored value counts difficulty in full sets of three, so difficulty 1
                    // with two stars stores 5, while difficulty 0 with three stores 3.
                    _seasonMatch.SetNumberOfUnlockedStars((SoccerCampaignsManager.Instance.CurrentDifficulty * 3) + stars);
			    }
			    
				// The lists are recreated on each victory so earlier rewards are not carried over;
				// they are built only when RewardsDisplay is set.
				if (RewardsDisplay != null)
				{
					_cardRewards = new List<CharacterCardAmount>();
					_currencyRewards = new List<CurrencyAmount>();

					SoccerSeason season = SoccerCampaignsManager.Instance.GetSoccerSeason(_lvlSettings.SeasonID);
					season.MatchReward.ConditionalReward.GenerateRewards(ref _currencyRewards, ref _cardRewards, true);
					
					Chest chest = null;
					ChestSlotID chestSlot = ChestSlotID.Undefined;

					//filter through gold and add it
					if (_currencyRewards.Count > 0)
					{
						// Only coin entries are scaled; other currencies and cards pass through
						// unchanged.
						List<CurrencyAmount> coinsRewards = _currencyRewards.FindAll((r) => r.ID == CurrencyID.Coins);

						foreach (CurrencyAmount cA in coinsRewards)
						{
							// Because the loop assigns through cA, CurrencyAmount must be a class,
							// so these changes land in the _currencyRewards entries that
							// DoAfterAnimation credits.
							if (GlobalData.ApplicationData.CoinsMultiplier > 1)
                            {
                                cA.Value *= GlobalData.ApplicationData.CoinsMultiplier;
                            }
							// A replay without a star gain pays a third, rounded up after the
							// multiplier: 100 coins with multiplier 2 become 200, then ceil(200/3)
							// gives 67.
							if (_currentStars <= _previousStars)
							{
								cA.Value = Mathf.CeilToInt(cA.Value / 3f);
							}
							coinsReceived += (int)cA.Value;
						}

						// Chest stays null and the slot Undefined, so no chest is shown. Display
						// and card unlock happen only when at least one currency reward exists.
						RewardsDisplay.SetRewards(_currencyRewards, _cardRewards, 0, chest, chestSlot != ChestSlotID.Undefined);
						
						// Cards are added at once here, while currencies are credited later in
						// DoAfterAnimation.
						CharacterCard.UnlockAndAddCards(_cardRewards);
					}
				}
			}
			else
			{
				if (DefeatRewardDisplay != null)
				{
					DefeatRewardDisplay.SetActive(true);
				}

				if (RewardsDisplay != null)
					RewardsDisplay.gameObject.SetActive(false);

				// The win goal is reactivated and marked failed alongside both preset goals, if any.
				if (FirstStarRequirementDisplay != null)
				{
					FirstStarRequirementDisplay.gameObject.SetActive(true);
					FirstStarRequirementDisplay.Setup(StarRequirement.Requirement.Win, null, false);
				}
				
				if (_lvlSettings.MatchStarsPreset != null)
				{
					StarRequirement requirement = _lvlSettings.MatchStarsPreset.Requrement1;
					if (SecondStarRequirementDisplay != null)
					{
						SecondStarRequirementDisplay.gameObject.SetActive(true);
						SecondStarRequirementDisplay.Setup(requirement.RequirementType, requirement.RequirementValue.ToString(), false);
					}
					requirement = _lvlSettings.MatchStarsPreset.Requrement2;
					if (ThirdStarRequirementDisplay != null)
					{
						ThirdStarRequirementDisplay.gameObject.SetActive(true);
						ThirdStarRequirementDisplay.Setup(requirement.RequirementType, requirement.RequirementValue.ToString(), false);
					}
				}
				else
				{
					if (SecondStarRequirementDisplay != null)
						SecondStarRequirementDisplay.gameObject.SetActive(false);
					if (ThirdStarRequirementDisplay != null)
						ThirdStarRequirementDisplay.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Only Win is handled, and it is true only when _result is Victory. Any other requirement
		/// type throws ArgumentOutOfRangeException, which aborts UpdateObjectives partway.
		/// </summary>
		private bool RequirementMet(StarRequirement requirement, MatchManager manager)
		{
			switch (requirement.RequirementType)
			{
				case StarRequirement.Requirement.Win:
				    return _result == MatchManager.Result.Victory;
				default: 
					throw new ArgumentOutOfRangeException();
			}
		}
	    
		private void OnRewardsAnimationComplete()
		{
			RewardsDisplay.OnAnimationDoneSignal.RemoveListener(OnRewardsAnimationComplete);
			DoAfterAnimation();
		}

		#region Continuing after win

		/// <summary>
		/// Stops the tracked coroutine and clears the handle, so a second call does nothing.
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
		/// Next appears first, then the special-offer button only while an offer reward timer runs,
		/// each after the previous one's animation. After that, a victory may open the rate-app
		/// window.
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

			if (rateAppShown) yield break;
		}
		
		/// <summary>
		/// Waits in unscaled time, so the delay still ends when Time.timeScale is zero.
		/// </summary>
		private IEnumerator AfterLoosingDelay(float lenght)
		{
			yield return new WaitForSecondsRealtime(lenght);
			DoAfterAnimation();
		}

		/// <summary>
		/// Defeat reveals Upgrade, Shop and Next in that order, then the special-offer button if
		/// its timer runs.
		/// </summary>
		private IEnumerator ShowButtonsAfterLoosing()
		{
			yield return StartCoroutine(ShowButton(UpgradeButton));
			yield return StartCoroutine(ShowButton(ShopButton));
			yield return StartCoroutine(ShowButton(NextButton));
			if (OfferManager.Instance.RewardTimerRunning)
			{
				yield return StartCoroutine(ShowButton(SpecialOfferButton));
            }
		}

		/// <summary>
		/// Each button waits out its animator's current state length in real time so callers can
		/// chain buttons. A null button is skipped with no wait, and a shown button must carry an
		/// Animator.
		/// </summary>
		private IEnumerator ShowButton(Button btn)
		{
			if (btn != null)
			{
				btn.gameObject.SetActive(true);
				yield return new WaitForSecondsRealtime(btn.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
			}
		}
		
		#endregion

		private void OnContinueClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            StopContinueCoroutine();

            // A new offer is looked up only when no offer timer is running. Opening it replaces
            // the direct continue, and the map is opened at once only when no offer is found.
            if (!OfferManager.Instance.RewardTimerRunning)
            {
                RewardPack offer = OfferManager.Instance.GetNewActualOffer();
                if (offer != null)
                {
                    WindowManager.Instance.OpenWindow(WindowID.SpecialOffer, GetOpenedWindowDetail(), offer);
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
        
        
        /// <summary>
        /// Forwards a window-closed callback to ProceedContinue, ignoring the returned detail and
        /// object.
        /// </summary>
        private void OnCloseWheel(WindowDetail returned, object obj)
        {		
            ProceedContinue();	
        }
        
		/// <summary>
		/// Only stops the tracked coroutine; this window stays open.
		/// </summary>
		private void OnSpecialOfferClicked()
		{
			StopContinueCoroutine();
		}
		
        /// <summary>
        /// The ad comes first, then the campaign map opens only after this window's close callback,
        /// at the next season when both next IDs are set or else at the current level's season.
        /// </summary>
        private void ProceedContinue()
		{
			ShowAd();
			
            CampaignLevelSettings lvlSettings = null;
            if (_matchManager.Settings is CampaignLevelSettings)
            {
                lvlSettings = _matchManager.Settings as CampaignLevelSettings;
            }
			
			if (_nextCampaignID != null && _nextMatchID != null )
			{
				CloseWindow(null,(windowReturnData) =>
				{
					ScreenMgr.ChangeScreen(ScreenID.Campaign.ToString(),new object[] { _nextCampaignID});
				});
			}
			else
			{
				CloseWindow(null,(windowReturnData) =>
				{
						ScreenMgr.ChangeScreen(ScreenID.Campaign.ToString(),new object[] { lvlSettings.SeasonID});
				});
			}
		}

		/// <summary>
		/// After closing, the same match starts again only when _restartLevelOnWindowClosed is set,
		/// and ResetWindow clears that flag on every opening.
		/// </summary>
		protected internal override void OnWindowClosed()
		{
			base.OnWindowClosed();

			if (_restartLevelOnWindowClosed)
			{
				SoccerCampaignsManager.Instance.StartMatch(_lvlSettings.SeasonID, _lvlSettings.MatchID);			
			}
		}
		
		/// <summary>
		/// The album screen change waits for the close callback, after the click sound and an ad.
		/// </summary>
		private void OnUpgradeClicked()
		{
		    SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
			ShowAd();
			CloseWindow(null,(windowReturnData) =>
			{
				ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
			});
		}
		
		/// <summary>
		/// The shop opens on its Offers tab straight away, while the album screen switch waits for
		/// the close callback; unlike Upgrade, no sound or ad plays.
		/// </summary>
		private void OnShopClicked()
		{
			CloseWindow(null,(windowReturnData) =>
			{
				ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
			});
			WindowExt.ShowShop(NewShopWindowController.Tab.Offers);
        }

        /// <summary>
        /// Opens the shop on its Coins tab with a click sound, without closing this window.
        /// </summary>
        private void OnDoubleClicked()
        {
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
			WindowExt.ShowShop(NewShopWindowController.Tab.Coins);
		}
	}
}

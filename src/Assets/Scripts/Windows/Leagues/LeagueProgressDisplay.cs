/*
 * Shows the player's current league and animates its crown bar from the last crown count the
 * player saw to the current one. Showing the view, or any league data change outside a PlayFab
 * load, restarts UpdateProgress. That routine animates the counter and bars within the current
 * league range; past either edge it plays the league-change animation, switches league through
 * SetLeague, and recurses from the new league's boundary. The shown count is saved in
 * GlobalData.CampaignGlobalData.LastShownCrowns, so a reopened view replays only the unseen part.
 * A league reached upward opens the NewLeague window after the animation.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.UI;
using Assets.Scripts.Utils.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Screens;
using Assets.Scripts.Data;

namespace Assets.Scripts.Windows.Leagues
{
    public class LeagueProgressDisplay : AViewBehaviour
    {
        [Header("Setup")]
        public TMPro.TextMeshProUGUI LeagueTitle;
        public Image LeagueImage;
        public Image BackgroundGlow;
        public Animator Animator;
        public Animator Character;
        public ParticleSystem Particles;    
        public ValueFractionDisplay Crowns;
        public ValueDisplay CrownsDiff;
        public I2TermSelector LeagueTerm;


        [Header("Progress bars")]
        public Image LeagueProgressBar;
        public Image LeagueProgressBarDiffIncrease;
        public Image LeagueProgressBarDiffDecrease;

        public RectTransform AdditionParticlesParent;
        public ParticleSystem AdditionParticles;

        /// <summary>
        /// Fill amounts that stand for 0% and 100% progress; percentages are mapped linearly into
        /// this range, so 50% gives a fill of 0.5 and 25% gives 0.064 + 0.872 × 0.25 = 0.282.
        /// </summary>
        public Vector2 RangeProgresssBar = new Vector2(0.064f, 0.936f);
        /// <summary>
        /// Bar progress per second, as a fraction of the whole bar: moving 0.3 of the bar takes 0.3
        /// / 0.33 ≈ 0.91 s, capped by ProgressBarAnimMaxDuration.
        /// </summary>
        public float ProgressBarAnimSpeed = 0.33f;
        public float ProgressBarAnimMaxDuration = 3f;

        private MultiplayerLeague _currentlyShownLeague;
        private MultiplayerLeague _nextLeague;
        /// <summary>
        /// League reached by moving up, kept until the league-change animation ends so the
        /// NewLeague window opens after it; cleared only once that window opens.
        /// </summary>
        private MultiplayerLeague _pendingNewLeagueToShow;
        /// <summary>
        /// Crown thresholds of the shown league, taken from the first match's unlock requirement of
        /// this league and of the next; the max is int.MaxValue for the last league.
        /// </summary>
        private int _leagueCrownsMin;
        private int _leagueCrownsMax;  

        private readonly int _animatorHashNewLeague = Animator.StringToHash("NewLeague");
        private readonly int _animatorHashDirection = Animator.StringToHash("Direction");
        private readonly int _animatorHashUpgrading = Animator.StringToHash("upgrading");

        /// <summary>
        /// Coroutines started by UpdateProgress, including the separately started crown counter, so
        /// a new update can stop all of them first.
        /// </summary>
        private List<Coroutine> _runningCoroutines = new List<Coroutine>();

        [SerializeField] private PuppetBaseScreenController _parentController;

        protected internal override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);
            MultiplayerLeaguesManager.Instance.OnDataChangeEvent += OnCampaignGlobalChange;

            Initialize();
            UpdateProgress();
        }

        protected internal override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);

            // The manager instance is checked before unsubscribing, while OnShowView subscribes
            // without this check.
            if (MultiplayerLeaguesManager.Instance != null)
                MultiplayerLeaguesManager.Instance.OnDataChangeEvent -= OnCampaignGlobalChange;
        }

        private void OnCampaignGlobalChange(CampaignGlobalChangeType changeType)
        {
            // Changes arriving while PlayFab is loading are ignored; a later change or show
            // restarts the animation from the last shown count.
            if (!PlayfabManager.Instance.IsLoading)
                UpdateProgress();
        }


        private void Initialize()
        {
            int amountDiff;
            // Starts from the league matching the last count the player saw, not the current
            // count, so UpdateProgress can animate the rest.
            var targetLeague = GetLeagueByCrowns(GlobalData.CampaignGlobalData.LastShownCrowns);

            // When LastKilledBoss + 1 is below the season index given for the current crowns, the
            // display is pinned to the league at that index, clamped to the list, and no crown
            // difference is shown.
            if (PlayfabManager.Instance.Player.LastKilledBoss + 1
                < MultiplayerLeaguesManager.Instance.GetSeasonIndex(PlayfabManager.Instance.Crowns))
            {
                amountDiff = 0;

                var leagues = MultiplayerLeaguesManager.Instance.Seasons;
                var starterIndex = Mathf.Clamp(PlayfabManager.Instance.Player.LastKilledBoss + 1, 0, leagues.Count - 1);

                targetLeague = (MultiplayerLeague)leagues[starterIndex];
            }
            else
            {
                // Otherwise the label shows the crowns added last time, e.g. +12 in green, or for
                // -8 the minus prefix with 8 in red.
                amountDiff = PlayfabManager.Instance.LastTimeAddedCrowns;
            }

            SetLeague(targetLeague);

            if (!CrownsDiff) return;

            if (amountDiff != 0)
            {
                CrownsDiff.gameObject.SetActive(true);
                if (amountDiff > 0)
                {
                    CrownsDiff.prefix = "+";
                    CrownsDiff.UpdateAmountText(amountDiff);
                    CrownsDiff.AmountText.color = Color.green;
                }
                else
                {
                    CrownsDiff.prefix = "-";
                    CrownsDiff.UpdateAmountText(Mathf.Abs(amountDiff));
                    CrownsDiff.AmountText.color = Color.red;
                }
            }
            else
            {
                CrownsDiff.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Applies a league to every visual and recomputes the crown range; the index is passed
        /// separately because the title shows it one-based.
        /// </summary>
        private void SetLeague(MultiplayerLeague league, int leagueIndex)
        {
            if (league == null)
                return;

            // A newly reached league is cached and shown after the animation
            if (_currentlyShownLeague != null)
            {
                var currentlyShownIndex = MultiplayerLeaguesManager.Instance.GetSeasonIndex(_currentlyShownLeague.UniqueID.Value);
                // Only a move to a higher index that is also the league of the player's current
                // crowns counts as newly reached; moving down, or into an intermediate league on
                // the way up, sets nothing.
                if (leagueIndex > currentlyShownIndex &&
                    leagueIndex == MultiplayerLeaguesManager.Instance.GetLeagueIndexByCrowns(
                        PlayfabManager.Instance.Crowns))
                {
                    _pendingNewLeagueToShow = league;
                }
            }

            _currentlyShownLeague = league;
            _nextLeague = MultiplayerLeaguesManager.Instance.GetNextSeason(league.UniqueID.Value) as MultiplayerLeague;

            _leagueCrownsMin = _currentlyShownLeague.GetFirstMatch().CrownsRequirement.CrownsToUnlock;
            if (_nextLeague != null)
            {
                _leagueCrownsMax = _nextLeague.GetFirstMatch().CrownsRequirement.CrownsToUnlock;
            }
            else
            {
                // With no next league the range is open-ended, and the bars stay near empty
                // because every count is divided by int.MaxValue.
                _leagueCrownsMax = int.MaxValue;
            }

            // Redraws counter and bars at the last shown count within the new range, which also
            // saves that count again.
            UpdateCrowns(GlobalData.CampaignGlobalData.LastShownCrowns);

            if (LeagueTitle != null)
            {
                // Title is the localized league term plus the one-based index, e.g. index 2 gives
                // the term followed by 3.
                LeagueTitle.text = LeagueTerm.GetTranslation() + " " + (leagueIndex + 1);
            }

            if (LeagueImage != null)
            {
                LeagueImage.sprite = league.LeagueImage;
            }

            var leagueColor = league.LeagueColor;
            // Glow and particle tint use the league color at a fixed 0.36 alpha.
            leagueColor.a = 0.36f;

            if (BackgroundGlow != null)
            {
                BackgroundGlow.color = leagueColor;
            }

            if (Particles != null)
            {
                var main = Particles.main;
                main.startColor = new ParticleSystem.MinMaxGradient(leagueColor);
            }
        }

        private void SetLeague(MultiplayerLeague league)
        {
            int leagueIndex = MultiplayerLeaguesManager.Instance.GetSeasonIndex(league.UniqueID.Value);
            SetLeague(league, leagueIndex);
        }


        private void SetLeague(int leagueIndex)
        {
            var league = MultiplayerLeaguesManager.Instance.GetSeason(leagueIndex);
            SetLeague((MultiplayerLeague) league, leagueIndex);
        }


        /// <summary>
        /// Sets the counter and all three bars at once, relative to the league min: with min 100,
        /// max 200 and 150 crowns the counter reads 50 of 100 and the bars sit at 50%.
        /// </summary>
        private void UpdateCrowns(int crowns)
        {
            int crownsWithMin = crowns - _leagueCrownsMin;
            int crownsMax = _leagueCrownsMax != int.MaxValue ? _leagueCrownsMax - _leagueCrownsMin : int.MaxValue;

            Crowns.SetValueAndMaximum(crownsWithMin, crownsMax);
            var targetPercentage = Mathf.Clamp01((float) crownsWithMin / crownsMax);
            SetAllBars(targetPercentage);

            // Saving the shown count lets the next UpdateProgress start from here instead of
            // replaying.
            GlobalData.CampaignGlobalData.LastShownCrowns = crowns;
            GlobalData.CampaignGlobalData.Save();
        }
        private void UpdateProgress()
        {
            // Stops every earlier animation before starting a new one, so two runs never drive the
            // bars together; nested AnimateBar and AnimateNewLeague steps run inside the stopped
            // coroutine and end with it.
            foreach (var coroutine in _runningCoroutines)
            {
                if (coroutine != null)
                    StopCoroutine(coroutine);
            }

            _runningCoroutines.Clear();

            var progressCoroutine = StartCoroutine(
                UpdateProgress(GlobalData.CampaignGlobalData.LastShownCrowns, PlayfabManager.Instance.Crowns));
            _runningCoroutines.Add(progressCoroutine);
        }

        /// <summary>
        /// League ranges are copied at the start because AnimateNewLeague changes the fields before
        /// the recursive call.
        /// </summary>
        private IEnumerator UpdateProgress(int fromCrowns, int toCrowns)
        {
            if (toCrowns == fromCrowns)
                yield break;

            var leagueCrownsMin = _leagueCrownsMin;
            var leagueCrownsMax = _leagueCrownsMax;

            var startingPercentage = Mathf.Clamp01((float) (fromCrowns - leagueCrownsMin) / (leagueCrownsMax - leagueCrownsMin));
            var targetPercentage = Mathf.Clamp01((float) (toCrowns - leagueCrownsMin) / (leagueCrownsMax - leagueCrownsMin));
            var leagueWillChange = toCrowns < _leagueCrownsMin || !(toCrowns < _leagueCrownsMax);

            // League changes use a fixed one-second fill; otherwise the duration grows with the
            // distance, e.g. 0.2 to 0.5 takes 0.3 / 0.33 ≈ 0.91 s, up to the max.
            float duration = leagueWillChange 
                ? 1f //if the league will change, speed is specified to maximum
                : Mathf.Min(ProgressBarAnimMaxDuration,
                Mathf.Abs(targetPercentage - startingPercentage) / ProgressBarAnimSpeed);

            float delayBetweenAnimations = 0.2f;
            bool increase = toCrowns > fromCrowns;
            // Only the diff bar for the current direction is shown: on increase the diff bar leads
            // and the main bar follows; on decrease the main bar drops first and the diff bar
            // trails.
            if (LeagueProgressBarDiffIncrease)
                LeagueProgressBarDiffIncrease.gameObject.SetActive(increase);
            
            if (LeagueProgressBarDiffDecrease)
                LeagueProgressBarDiffDecrease.gameObject.SetActive(!increase);

            // Bar animation is skipped when the start already sits at the edge it would move past,
            // e.g. increasing from exactly the max.
            if ((increase && fromCrowns < leagueCrownsMax) ||
                (!increase && fromCrowns > leagueCrownsMin))
            {                
                // The counter target is clamped to the league, so 180 → 250 in a 100–200 league
                // counts up to 100 of 100 before the league switch.
                int targetCrowns = Mathf.Clamp(toCrowns, leagueCrownsMin, leagueCrownsMax) - leagueCrownsMin;
                var crownsCoroutine = StartCoroutine(AnimateCrowns(targetCrowns, duration));
                _runningCoroutines.Add(crownsCoroutine);

                if (increase)
                {
                    // Direction is 1 on the animator only while the increase bar fills, then reset
                    // to 0.
                    if (Animator) Animator.SetInteger(_animatorHashDirection, 1);
                    yield return AnimateBar(LeagueProgressBarDiffIncrease, targetPercentage, duration, true);
                    if (Animator) Animator.SetInteger(_animatorHashDirection, 0);
                    yield return new WaitForSecondsRealtime(delayBetweenAnimations);
                    yield return AnimateBar(LeagueProgressBar, targetPercentage, 1f);
                }
                else
                {
                    yield return AnimateBar(LeagueProgressBar, targetPercentage, duration, true);
                    yield return new WaitForSecondsRealtime(delayBetweenAnimations);
                    yield return AnimateBar(LeagueProgressBarDiffDecrease, targetPercentage, 1f);
                }

            }

            // Crossing the max: the remaining crowns are animated in the next league by recursing
            // from its threshold, e.g. 180 → 250 continues as 200 → 250 in a 200–300 league.
            if (toCrowns >= leagueCrownsMax)
            {
                // Here we check if we have actually unlocked the next league
                if (PlayfabManager.Instance.Player.LastKilledBoss + 1 < MultiplayerLeaguesManager.Instance.GetSeasonIndex(leagueCrownsMax))
                {
                    yield break;
                }

                GlobalData.CampaignGlobalData.LastShownCrowns = leagueCrownsMax;    //We need to update this so when leaving/entering we get to see the league up animation
                yield return AnimateNewLeague(_nextLeague);
                yield return UpdateProgress(leagueCrownsMax, toCrowns);
            }
            else if (toCrowns < leagueCrownsMin)
            {
                // One crown under this league's threshold falls in the previous league, which
                // GetLeagueByCrowns returns, and the rest is animated from there.
                int crownsInPreviousLeague = _leagueCrownsMin - 1;
                var prevLeague = GetLeagueByCrowns(crownsInPreviousLeague);
                GlobalData.CampaignGlobalData.LastShownCrowns = crownsInPreviousLeague;  //We need to update this so when leaving/entering we get to see the league down animation
                yield return AnimateNewLeague(prevLeague);
                yield return UpdateProgress(crownsInPreviousLeague, toCrowns);
            }
            else
            { 
                // Within the range the final count is drawn and saved.
                UpdateCrowns(toCrowns);
            }
        }

        /// <summary>
        /// Switches the shown league, through the animator's new-league state when one is assigned,
        /// and then opens the pending NewLeague window.
        /// </summary>
        private IEnumerator AnimateNewLeague(MultiplayerLeague newLeague)
        {
            if (!Animator)
            {
                // Without an animator the switch is immediate.
                SetLeague(newLeague);

                if (_pendingNewLeagueToShow != null)
                {
                    ShowNewLeagueWindow();
                }
                yield break;
            }

            Animator.SetTrigger(_animatorHashNewLeague);

            if (Character != null)
            {
                Character.SetBool(_animatorHashUpgrading, true);
            }

            // The total wait equals the length of the animator state read right after the trigger;
            // the league image and range swap after 1/3 s, partway through.
            var clip = Animator.GetCurrentAnimatorStateInfo(0);
            var length = clip.length;
            var leagueSwitchTime = 1f / 3f;

            yield return new WaitForSeconds(leagueSwitchTime);

            if (Character != null)
            {
                Character.SetBool(_animatorHashUpgrading, false);
            }

            SetLeague(newLeague);

            yield return new WaitForSeconds(length - leagueSwitchTime);

            if (_pendingNewLeagueToShow != null)
            {
                ShowNewLeagueWindow();
            }
        }

        private void ShowNewLeagueWindow()
        {
            // When the parent screen exists but lacks focus, the pending league is kept, so a
            // later AnimateNewLeague can still open it.
            if (_parentController != null && !_parentController.HasFocus)
            {
                return;
            }

            // The league is passed as the window context.
            WindowMgr.OpenWindowOnRoot(WindowID.NewLeague, _pendingNewLeagueToShow);

            _pendingNewLeagueToShow = null;
        }

        private void SetAllBars(float percentage)
        {
            // All three bars get the same fill, so any later animation starts with the bars
            // aligned.
            var progressBars = new Image[]
            {
                LeagueProgressBar,
                LeagueProgressBarDiffIncrease,
                LeagueProgressBarDiffDecrease
            };

            foreach (var progressBar in progressBars)
            {
                if (progressBar)
                {
                    progressBar.fillAmount = Mathf.Lerp(RangeProgresssBar.x, RangeProgresssBar.y, percentage);
                }
            }
        }

        private IEnumerator AnimateCrowns(int targetCrowns, float durationInSeconds)
        {
            var startingCrowns = Crowns.Value;

            // Counts from the counter's current value to the target on unscaled time; the final
            // assignment lands exactly on the target because the loop ends before t reaches 1.
            for (float t = 0; t < 1; t += Time.unscaledDeltaTime / durationInSeconds)
            {
                Crowns.Value = Mathf.RoundToInt(Mathf.Lerp(startingCrowns, targetCrowns, t));
                yield return null;
            }

            Crowns.Value = targetCrowns;
        }

        private IEnumerator AnimateBar(Image progressBar, float targetPercentage, float durationInSeconds, bool withParticles = false)
        {
            if (progressBar == null)
                yield break;

            float currentFill = progressBar.fillAmount;
            float targetFill = Mathf.Lerp(RangeProgresssBar.x, RangeProgresssBar.y, targetPercentage);

            if (withParticles)
                AdditionParticles.Play();

            // Ease-out curve 1 − (t − 1)²: fast at first and slowing at the end, so at t = 0.5 the
            // bar is 75% of the way.
            float interp = 0f;
            for (float t = 0; t < 1; t += Time.unscaledDeltaTime / durationInSeconds)
            {
                interp = t - 1;
                interp = 1 - interp * interp;
                progressBar.fillAmount = Mathf.Lerp(currentFill, targetFill, interp);
                
                // The particle parent turns by -360° times the fill, e.g. a fill of 0.5 gives
                // -180°.
                if (withParticles)
                    AdditionParticlesParent.localEulerAngles = new Vector3(0, 0, -360 * progressBar.fillAmount);
                
                yield return null;
            }

            progressBar.fillAmount = targetFill;

            if (withParticles)
                AdditionParticles.Stop();

        }

        /// <summary>
        /// Walks leagues from startingIndex and keeps the last whose first-match unlock threshold
        /// the crowns reach, stopping at the first they don't; thresholds are expected in ascending
        /// order. With thresholds 0, 100, 200, a count of 150 returns the second league, and a
        /// count under every later threshold returns the starting league.
        /// </summary>
        public static MultiplayerLeague GetLeagueByCrowns(int crowns, int startingIndex = 0)
        {
            var seasons = MultiplayerLeaguesManager.Instance.Seasons;
            var currentSeason = seasons[startingIndex];

            for (int i = startingIndex + 1; i < seasons.Count; i++)
            {
                if (crowns >= seasons[i].GetFirstMatch().CrownsRequirement.CrownsToUnlock)
                {
                    currentSeason = seasons[i];
                }
                else
                {
                    break;
                }
            }
            return (MultiplayerLeague)currentSeason;
        }
    }
}

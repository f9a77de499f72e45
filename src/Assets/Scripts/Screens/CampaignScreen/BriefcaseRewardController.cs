/*
 * Drives one reward briefcase on the campaign screen for a single season. Setting Season moves the
 * change-signal listener to the new season and chooses which of its rewards to show, and later
 * star, unlock and claim signals repeat that choice. GetRewardToDisplay prefers a reward that is
 * earned but unclaimed, then the unearned reward with the most progress, then the claimed reward
 * with the highest star requirement. A click on a claimable reward adds its currencies locally,
 * books the claim on the server, marks the reward claimed and saves the season. OnEnable and
 * OnDisable pair the click subscription.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using ChangeType = Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Server.Playfab;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
  public class BriefcaseRewardController : MonoBehaviour
  {
    public UnlockableRewardView RewardView;
    public GameObject GetStarsHint;

    /// <summary>
    /// Reward last chosen by GetRewardToDisplay, or null when the season has no rewards.
    /// </summary>
    private SeasonReward _currentReward;
    private ASeason _season;

    #region Registrations
    private void OnEnable()
    {
      if (RewardView != null)
      {
        RewardView.OnClickEvent += OnRewardClicked;
      }
    }

    private void OnDisable()
    {
      if (RewardView != null)
      {
        RewardView.OnClickEvent -= OnRewardClicked;
      }
    }

    public ASeason Season
    {
      get { return _season; }
      // The old listener is removed first so a replaced season no longer refreshes this view.
      // Assigning null only detaches and leaves the view showing what it last showed.
      set
      {
        if (_season != null)
        {
          _season.GlobalChangeSignal.RemoveListener(OnCampaignDataChange);
          _season = null;
        }

        if (value != null)
        {
          _season = value;
          _season.GlobalChangeSignal.AddListener(OnCampaignDataChange);
          // Initial refresh, so the view is filled right away instead of waiting for the first
          // change signal.
          OnRewardsDataChange(_season.GetCampaignRewards());
        }
      }
    }
    #endregion

    #region Callbacks
    private void OnRewardClicked()
    {
      // The reward must be earned and not yet claimed. SetClaimed below makes a second click fail
      // this check.
      if (_currentReward.IsRequirementCompleted && !_currentReward.IsClaimed())
      {
        List<CurrencyAmount> currenciesToAdd = new List<CurrencyAmount>();
        List<Objects.LeveledCards.CharacterCardAmount> cardsToAdd = new List<Objects.LeveledCards.CharacterCardAmount>();

        // Fills both lists through ref; this method adds only the currencies.
        _currentReward.Reward.ConditionalReward.GenerateRewards(ref currenciesToAdd, ref cardsToAdd, true);

        if (currenciesToAdd.Count > 0)
        {
          Currency.Instance.AddCurrencies(currenciesToAdd, true, false);
        }

        // The server books the same reward for this season, reward position and difficulty.
        var campaigns = SoccerCampaignsManager.Instance;
        // The reward position is found with IndexOf in the season's current reward list.
        PlayfabManager.Instance.ClaimCampaignChest(campaigns.GetSeasonIndex(_season.UniqueID.Value),
          _season.GetCampaignRewards().IndexOf(_currentReward), campaigns.CurrentDifficulty);

        // The reward is marked claimed before Save so the saved season includes the claimed flag.
        _currentReward.SetClaimed(true);
        _season.Save();
      }
    }

    private void OnCampaignDataChange(ASeason season, ChangeType.CampaignGlobalChangeType changeType)
    {
      // Only these three change types lead to a new choice of reward; all other types are ignored
      // here.
      if (changeType == ChangeType.CampaignGlobalChangeType.SeasonStars ||
          changeType == ChangeType.CampaignGlobalChangeType.RewardUnlocked ||
          changeType == ChangeType.CampaignGlobalChangeType.RewardClaimed)
      {
        OnRewardsDataChange(season.GetCampaignRewards());
      }
    }

    private void OnRewardsDataChange(List<SeasonReward> campaignRewards)
    {
      _currentReward = GetRewardToDisplay(campaignRewards);
      if (_currentReward != null && RewardView != null)
      {
        // A claimed reward is chosen only when every reward is claimed, and in that case both the
        // briefcase and the hint are hidden.
        if (_currentReward.IsClaimed())
        {
          RewardView.gameObject.SetActive(false);
          if (GetStarsHint != null) GetStarsHint.SetActive(false);
          return;
        }

        RewardView.SetIcon(_currentReward.RewardIcon);

        // Shows the stars this reward's requirement needs against the stars earned so far.
        RewardView.SetUnlockState(_currentReward.CompletionSeasonRequirement.StarsToUnlock,
          _currentReward.CompletionSeasonRequirement.CurrentStarsCount);
        RewardView.SetClaimable(_currentReward.IsRequirementCompleted && !_currentReward.IsClaimed());

        if (GetStarsHint != null)
        {

          // The hint shows only for an unearned reward while the app has been opened fewer than 20
          // times; at an open count of 19 it appears, and at 20 it does not.
          if (!_currentReward.IsRequirementCompleted && ApplicationData.AppOpenCount < 20 && !_currentReward.IsClaimed())
          {

            GetStarsHint.SetActive(true);
            GetStarsHint.GetComponent<Animator>().SetBool("Created", true);
          }
          else
          {

            // An active hint is played out through its Animator "Destroy" trigger instead of being
            // switched off at once, while an inactive one is simply kept off.
            if (GetStarsHint.activeInHierarchy)
            {
              GetStarsHint.GetComponent<Animator>().SetBool("Created", false);
              GetStarsHint.GetComponent<Animator>().SetTrigger("Destroy");
            }
            else
            {
              GetStarsHint.SetActive(false);
            }
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// One pass sorts rewards into three groups. Among earned but unclaimed rewards the lowest
    /// StarsToUnlock wins; among unearned ones the highest Progress wins; among claimed ones the
    /// highest StarsToUnlock wins. Ties keep the earlier reward in the list. Example: rewards at 3,
    /// 6 and 9 stars, 7 stars earned and the 3-star reward claimed: the 6-star reward is returned.
    /// An empty list returns null.
    /// </summary>
    private SeasonReward GetRewardToDisplay(List<SeasonReward> campaignRewards)
    {
      SeasonReward unclaimedRewardWithClosestStar = null;
      SeasonReward unlockedRewardWithClosestStar = null;
      SeasonReward claimedRewardWithMostStar = null;

      for (int i = 0; i < campaignRewards.Count; ++i)
      {
        SeasonReward reward = campaignRewards[i];
        if (reward.IsClaimed())
        {
          if (claimedRewardWithMostStar == null)
          {
            claimedRewardWithMostStar = reward;
          }
          else if (claimedRewardWithMostStar.CompletionSeasonRequirement.StarsToUnlock <
                   reward.CompletionSeasonRequirement.StarsToUnlock)
          {
            claimedRewardWithMostStar = reward;
          }
        }
        else if (reward.IsRequirementCompleted)
        {
          if (unlockedRewardWithClosestStar == null)
          {
            unlockedRewardWithClosestStar = reward;
          }
          else if (unlockedRewardWithClosestStar.CompletionSeasonRequirement.StarsToUnlock >
                   reward.CompletionSeasonRequirement.StarsToUnlock)
          {
            unlockedRewardWithClosestStar = reward;
          }
        }
        else
        {
          if (unclaimedRewardWithClosestStar == null)
          {
            unclaimedRewardWithClosestStar = reward;
          }
          else if (unclaimedRewardWithClosestStar.CompletionSeasonRequirement.Progress <
                   reward.CompletionSeasonRequirement.Progress)
          {
            unclaimedRewardWithClosestStar = reward;
          }
        }
      }

      if (unlockedRewardWithClosestStar != null)
      {
        return unlockedRewardWithClosestStar;
      }

      if (unclaimedRewardWithClosestStar != null)
      {
        return unclaimedRewardWithClosestStar;
      }

      if (claimedRewardWithMostStar != null)
      {
        return claimedRewardWithMostStar;
      }

      return null;
    }
  }
}

/*
 * Shows a season reward's icon, its progress display and the claim and generating buttons.
 * LinkToSeason passes the season to the progress display. For soccer seasons it also hides the
 * generating button, and it hides the whole view when no completion rewards exist or all of them
 * have been claimed.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Screens.CampaignScreen;
using DorlaVia.View;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Rewards
{
    /// <summary>
    /// View that display the possibleReward (generating or not)
    /// </summary>
    public partial class UnlockableRewardView : SingleButtonViewBehaviour
    {
        public Image RewardIcon;

        public CampaignProgressDisplay UnlockStateDisplay;

        [Header("Button")]
        public GameObject ClaimButtonGO;
        public GameObject GeneratingButtonGO;

        public void SetIcon(Sprite rewardSprite)
        {
            if (RewardIcon != null)
            {
                RewardIcon.sprite = rewardSprite;
            }
        }

        /// <summary>
        /// Nothing happens without a progress display, including the soccer checks. A season with 3
        /// completion rewards and LastRewardClaimed of 3 counts as finished and hides the view.
        /// </summary>
        public void LinkToSeason(ASeason season)
        {
            if (UnlockStateDisplay != null)
            {
                UnlockStateDisplay.SetProgressDisplay(season);

                if (season is SoccerSeason)
                {
                    var soccerSeason = season as SoccerSeason;
                    SetGenerating(false);
                    // If there is no reward, lets disable this
                    if(soccerSeason.CompletionRewards == null ||
                       soccerSeason.LastRewardClaimed >= soccerSeason.CompletionRewards.Length)
                        gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Each toggle does nothing when its button object is not assigned.
        /// </summary>
        public void SetClaimable(bool claimable)
        {
            if (ClaimButtonGO != null)
            {
                ClaimButtonGO.SetActive(claimable);
            }
        }
        
        public void SetGenerating(bool generating)
        {
            if (GeneratingButtonGO != null)
            {
                GeneratingButtonGO.SetActive(generating);
            }
        }
    }
}

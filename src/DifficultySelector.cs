/*
 * Difficulty picker built on ASelector. It reads and writes the campaign manager's
 * CurrentDifficulty and caps selection at the highest difficulty the player's total stars unlock.
 * It refreshes the number, challenge ribbon and new-challenge bubble after each change.
 */
using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using TMPro;
using UnityEngine;

public class DifficultySelector : ASelector
{
    [SerializeField]
    TextMeshProUGUI DifficultyNumber;

    [SerializeField]
    GameObject ChallengeModeRibbon;
	
    [SerializeField]
    GameObject NewChallengeBubble;

    protected override void OnEnable()
    {
        base.OnEnable();
        Refresh();
    }

    protected override int GetMaxIndex()
    {
        if (SoccerCampaignsManager.Instance.DifficultyUnlockTotalStars == null)
        {
            return 0;
        }

        int maxIndex = 0;
        int starsUnlocked = SoccerCampaignsManager.Instance.GetTotalStarsUnlocked();
        // Thresholds are read in order and the walk stops at the first one not met; with
        // thresholds 0, 20, 50 and 30 stars, the result is index 1.
        for (int i = 0; i < SoccerCampaignsManager.Instance.DifficultyUnlockTotalStars.Length; i++)
        {
            if (starsUnlocked >= SoccerCampaignsManager.Instance.DifficultyUnlockTotalStars[i])
            {
                maxIndex = i;
            }
            else
            {
                break;
            }
        }

        return maxIndex;
    }

    protected override int GetMinIndex()
    {
        return 0;
    }

    protected override int GetSelectedIndex()
    {
        return SoccerCampaignsManager.Instance.CurrentDifficulty;
    }

    protected override void SetSelectedIndex(int index)
    {
        SoccerCampaignsManager.Instance.CurrentDifficulty = index;
        Refresh();
    }

    private void Refresh()
    {
        if (DifficultyNumber != null)
        {
            // Stored difficulty is zero-based, so index 0 is displayed as 1.
            DifficultyNumber.text = (SoccerCampaignsManager.Instance.CurrentDifficulty + 1).ToString();
        }

        if (ChallengeModeRibbon != null)
        {
            ChallengeModeRibbon.SetActive(SoccerCampaignsManager.Instance.CurrentDifficulty > 0);
        }
		
		if (NewChallengeBubble != null)
		{
			// Shown only when the current difficulty equals the highest seen and a higher
			// difficulty is already unlocked.
			NewChallengeBubble.SetActive(SoccerCampaignsManager.Instance.CurrentDifficulty == GlobalData.CampaignGlobalData.HighestDifficultySeen && GetSelectedIndex() < GetMaxIndex());
		}
    }
}

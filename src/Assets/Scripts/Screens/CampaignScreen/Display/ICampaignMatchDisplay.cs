/*
 * What a campaign match node shows: its number, its stars, whether it is locked or the latest one,
 * and whether it can be tapped. OnClickEvent is raised when the node is tapped.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    public interface ICampaignMatchDisplay
    {
        System.Action OnClickEvent { get; set; }

        void SetStars(int stars);
        void SetStars(List<bool> stars);
        void SetButtonEnabled(bool state);
        void SetLockedState(bool locked);
        void SetLatestState(bool latest);
        void SetLevelNumber(int levelNumber);
    }
}

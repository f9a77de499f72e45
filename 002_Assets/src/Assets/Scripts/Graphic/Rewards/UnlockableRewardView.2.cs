using System.Text;
using Assets.ExternalAssets.DorlaVia.View;
using Assets.Scripts.Core.Helpers;
using Assets.Scripts.Managers.Player;
using Assets.Scripts.Objects.Appearance;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Rewards
{
    public class UnlockableRewardView : SingleButtonViewBehaviour
    {
        public Image RewardIcon;
        public Text UnlockStateText;

        [Header("Button")]
        public GameObject ClaimButtonGO;

        //--------------------------------------------------------------------
        public void SetIcon(Sprite rewardSprite)
        {
            if (RewardIcon != null)
            {
                RewardIcon.sprite = rewardSprite;
            }
        }

        //--------------------------------------------------------------------
        public void SetUnlockState(int required, int collected)
        {
            if (UnlockStateText != null)
            {
                // Caps the shown progress at the target, so 7 collected of 5 required reads "5/5".
                if (collected > required) collected = required;

                var textBuilder = StringHelper.StringBuilder;
                // The builder comes from a shared helper and may still hold earlier text, so it is
                // emptied first.
                textBuilder.Length = 0;
                textBuilder.Append(collected);
                textBuilder.Append("/");
                textBuilder.Append(required);
                UnlockStateText.text = textBuilder.ToString();
            }
        }

        //--------------------------------------------------------------------
        public void SetClaimable(bool claimable)
        {
            if (ClaimButtonGO != null)
            {
                // The claim button is hidden whenever the reward cannot be claimed.
                ClaimButtonGO.SetActive(claimable);
            }
        }

    }
}

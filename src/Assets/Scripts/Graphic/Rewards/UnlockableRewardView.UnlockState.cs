using DorlaVia.Utils;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Rewards
{
    public partial class UnlockableRewardView
    {
        public Text UnlockStateText;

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
    }
}

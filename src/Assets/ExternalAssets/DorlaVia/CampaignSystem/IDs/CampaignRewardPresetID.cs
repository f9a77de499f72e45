/*
 * Names one season reward by a string ID.
 */
using System;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    [Serializable]
    public class CampaignRewardPresetID
    {
        public string Value;
    }
}

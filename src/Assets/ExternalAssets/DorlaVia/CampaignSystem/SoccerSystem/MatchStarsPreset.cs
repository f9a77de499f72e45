/*
 * The two star goals that, with the win, make up a campaign match's three stars. One preset serves
 * every match of a season.
 */
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [CreateAssetMenu(fileName = "MatchStarsPreset", menuName = "DorlaVia/Campaign/Match Stars Preset")]
    public class MatchStarsPreset : ScriptableObject
    {
        public StarRequirement Requrement1 = new StarRequirement();
        public StarRequirement Requrement2 = new StarRequirement();
    }
}

/*
 * Inspector data for a tutorial animation prefab: the season and match it belongs to, plus the
 * icon and localization terms that TutorialAnimWindow copies when it opens.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.Scripts.Utils.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialAnimSetup : MonoBehaviour
    {
        [Header("Appears at: ")]
        public SeasonIDs.ID SeasonID;
        public CampaignMatchIDs.ID MatchID;

        [Space(5)]
        public Sprite TutorialIcon;
        public I2TermSelector TutorialNameTerm;
        public I2TermSelector TutorialHintTerm;

        void Start()
        {

        }

        void Update()
        {

        }
    }
}

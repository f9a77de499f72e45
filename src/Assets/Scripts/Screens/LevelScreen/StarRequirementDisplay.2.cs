/*
 * Shows one star requirement as localized text. It picks the term for the requirement kind, fills
 * in the goal count where the text needs one, and optionally shows whether the requirement is
 * completed.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem.StarRequirement;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Utils.I2Utils;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class StarRequirementDisplay : MonoBehaviour
    {
        public ToggleDisplays ToggleDisplays;
        public Localize Localize;
        public LocalizationParamsManager LocalizationParamsManager;

        public I2TermSelector WinTerm;
        public I2TermSelector MinGoalsTerm;
        public I2TermSelector OpponentGoalsTerm;

        public string ParamID;

        /// <summary>
        /// For the two goal requirements, paramValue is written into the parameter named ParamID
        /// before the term is set. Win sets only the term. ToggleDisplays is optional and is
        /// skipped when unassigned, and any other requirement value throws.
        /// </summary>
        public void Setup(Requirement requirement, string paramValue, bool completed)
        {
            switch(requirement)
            {
                case Requirement.Win:
                    Localize.Term = WinTerm.Term;
                    if(ToggleDisplays != null) ToggleDisplays.SetState(completed);
                    break;
                case Requirement.MinScoredGoals:
                    LocalizationParamsManager.SetParameterValue(ParamID, paramValue);
                    Localize.Term = MinGoalsTerm.Term;
                    if (ToggleDisplays != null) ToggleDisplays.SetState(completed);
                    break;
                case Requirement.MaxOpponentGoals:
                    LocalizationParamsManager.SetParameterValue(ParamID, paramValue);
                    Localize.Term = OpponentGoalsTerm.Term;
                    if (ToggleDisplays != null) ToggleDisplays.SetState(completed);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("requirement");
            }
        }
    }
}

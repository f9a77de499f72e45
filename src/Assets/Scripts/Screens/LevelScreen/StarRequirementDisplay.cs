/*
 * Shows one star goal: picks a localized term by requirement kind, fills the numeric parameter for
 * goal-count kinds and toggles the completed look. ToggleDisplays is optional, but Localize and
 * the term selectors must be linked.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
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

        public void Setup(StarRequirement.Requirement requirement, string paramValue, bool completed)
        {
            // Win uses no parameter. Both goal-count kinds write paramValue into the ParamID
            // parameter before switching the term.
            switch (requirement)
            {
                case StarRequirement.Requirement.Win:
                    Localize.Term = WinTerm.Term;
                    if (ToggleDisplays != null)
                    {
                        ToggleDisplays.SetState(completed);
                    }
                    break;
                case StarRequirement.Requirement.MinScoredGoals:
                    LocalizationParamsManager.SetParameterValue(ParamID, paramValue);
                    Localize.Term = MinGoalsTerm.Term;
                    if (ToggleDisplays != null)
                    {
                        ToggleDisplays.SetState(completed);
                    }
                    break;
                case StarRequirement.Requirement.MaxOpponentGoals:
                    LocalizationParamsManager.SetParameterValue(ParamID, paramValue);
                    Localize.Term = OpponentGoalsTerm.Term;
                    if (ToggleDisplays != null)
                    {
                        ToggleDisplays.SetState(completed);
                    }
                    break;
                default:
                    // Any value outside the three handled kinds throws, so new requirement kinds
                    // need a case here.
                    throw new ArgumentOutOfRangeException("requirement");
            }
        }
    }
}

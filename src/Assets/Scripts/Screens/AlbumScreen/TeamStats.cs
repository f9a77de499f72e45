/*
 * Writes a team's four positional stat values and their total to text labels, and clears the
 * difference labels beside them. OverallPowerNum holds the total on display: UpdateValues
 * recomputes it from the four inputs, while AdjustOverallValue shifts it by a delta and leaves the
 * four stat labels as they are. Any label left unassigned is skipped.
 */
using UnityEngine;
using TMPro;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class TeamStats : MonoBehaviour
    {

        public TextMeshProUGUI AttackValue;
        public QualityAdditionController AttackAddition;

        public TextMeshProUGUI MidfieldValue;
        public QualityAdditionController MidfieldAddition;

        public TextMeshProUGUI DefenseValue;
        public QualityAdditionController DefenseAddition;

        public TextMeshProUGUI GoalKeepValue;
        public QualityAdditionController GoalkeepAddition;

        public TextMeshProUGUI OverallPowerValue;
        public QualityAdditionController OverallAddition;

        void Start()
        {

        }

        void Update()
        {

        }

        /// <summary>
        /// Kept apart from the label text so that adjustments build on the last number rather than
        /// on parsed text.
        /// </summary>
        public int OverallPowerNum { get; set; }

        public void UpdateValues(int attack, int midfield, int defense, int goalKeep)
        {
            if (AttackValue != null)
            {
                AttackValue.text = attack.ToString();
            }

            if (MidfieldValue != null)
            {
                MidfieldValue.text = midfield.ToString();
            }

            if (DefenseValue != null)
            {
                DefenseValue.text = defense.ToString();
            }

            if (GoalKeepValue != null)
            {
                GoalKeepValue.text = goalKeep.ToString();
            }

            // For example, 80, 75, 70 and 85 give a total of 310.
            OverallPowerNum = attack + midfield + defense + goalKeep;
            if (OverallPowerValue != null)
            {
                OverallPowerValue.text = OverallPowerNum.ToString();
            }
        }

        /// <summary>
        /// Passing zero makes each difference label hide itself.
        /// </summary>
        public void HideAllAdditions()
        {
            if (AttackAddition != null)
            {
                AttackAddition.SetAddition(0);
            }

            if (DefenseAddition != null)
            {
                DefenseAddition.SetAddition(0);
            }
            if (MidfieldAddition != null)
            {
                MidfieldAddition.SetAddition(0);
            }
            if (GoalkeepAddition != null)
            {
                GoalkeepAddition.SetAddition(0);
            }
            if (OverallAddition != null)
            {
                OverallAddition.SetAddition(0);
            }
        }

        public void AdjustOverallValue(int addition)
        {
            // Adjustments add up: from 310, a +5 and then a -2 show 313, until the next
            // UpdateValues overwrites the total.
            OverallPowerNum += addition;
            if (OverallPowerValue != null)
            {
                OverallPowerValue.text = OverallPowerNum.ToString();
            }
        }
    }
}

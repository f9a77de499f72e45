/*
 * Shows a team's four per-class ratings, their sum and a bonus indicator for each class and for
 * the total, all on optional UI references that are skipped when unset. UpdateValues writes the
 * four numbers and sets OverallPowerNum to their sum. AdjustOverallValue then shifts that stored
 * total without touching the four class fields, so a later UpdateValues call discards any earlier
 * adjustment. UpdateAdditions sends one bonus to a class indicator and to the overall indicator,
 * and HideAllAdditions sets every indicator to zero.
 */
using System;
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen {
  public class TeamStats : MonoBehaviour
  {
    [SerializeField] public Text AttackValue;
    [SerializeField] public QualityAdditionController AttackAddition;
    [SerializeField] public Text MidfieldValue;
    [SerializeField] public QualityAdditionController MidfieldAddition;
    [SerializeField] public Text DefenseValue;
    [SerializeField] public QualityAdditionController DefenseAddition;
    [SerializeField] public Text GoalKeepValue;
    [SerializeField] public QualityAdditionController GoalkeepAddition;

    [SerializeField] public Text OverallPowerValue;
    [SerializeField] public QualityAdditionController OverallAddition;

    /// <summary>
    /// Sum of the last four values given to UpdateValues plus any AdjustOverallValue calls since
    /// then; e.g. 10+12+8+5 = 35, and AdjustOverallValue(3) then makes it 38.
    /// </summary>
    public int OverallPowerNum { get; set; }

    private void Start()
    {
    }

    void Update()
    {
    }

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

      OverallPowerNum = attack + midfield + defense + goalKeep;
      if (OverallPowerValue != null)
      {
        OverallPowerValue.text = OverallPowerNum.ToString();
      }
    }

    /// <summary>
    /// Class tags map to rows as follows: Attack to attack, Tank to defense, Assassin to midfield,
    /// Support to goalkeeping. Any other tag throws before the overall indicator is touched.
    /// </summary>
    public void UpdateAdditions(PlayerClassTag playerClass, int addition)
    {
      switch (playerClass)
      {
        case PlayerClassTag.Attack:
          if (AttackAddition != null)
          {
            AttackAddition.SetAddition(addition);
          }
          break;
        case PlayerClassTag.Tank:
          if (DefenseAddition != null)
          {
            DefenseAddition.SetAddition(addition);
          }
          break;
        case PlayerClassTag.Assassin:
          if (MidfieldAddition != null)
          {
            MidfieldAddition.SetAddition(addition);
          }
          break;
        case PlayerClassTag.Support:
          if (GoalkeepAddition != null)
          {
            GoalkeepAddition.SetAddition(addition);
          }
          break;
        default:
          throw new ArgumentOutOfRangeException("playerClass");
      }

      // The overall indicator gets the same bonus as the class row, so a later call for another
      // class replaces this value rather than adding to it.
      if (OverallAddition != null)
      {
        OverallAddition.SetAddition(addition);
      }
    }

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

    /// <summary>
    /// Adds to the stored total, and a negative addition lowers it; e.g. a total of 35 with
    /// addition -5 shows 30.
    /// </summary>
    public void AdjustOverallValue(int addition)
    {
      OverallPowerNum += addition;
      if (OverallPowerValue != null)
      {
        OverallPowerValue.text = OverallPowerNum.ToString();
      }
    }
  }
}

using Assets.Scripts.Utils.I2Utils;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.Localization
{
  public class MatchBonusLocalization : MonoBehaviour
  {
    public enum BonusTerm
    {
      Hit,
      Goal,
      GoodJob,
      Save,
    }

    public Localize Localize;

    public I2TermSelector Hit;
    public I2TermSelector Goal;
    public I2TermSelector GoodJob;
    public I2TermSelector Save;

    public void LocalizeTo(BonusTerm bonusTerm)
    {
      switch (bonusTerm)
      {
        case BonusTerm.Hit:
          if (Localize != null)
            Localize.Term = Hit.Term;
          break;

        case BonusTerm.Goal:
          if (Localize != null)
            Localize.Term = Goal.Term;
          break;

        case BonusTerm.GoodJob:
          if (Localize != null)
            Localize.Term = GoodJob.Term;
          break;

        case BonusTerm.Save:
          if (Localize != null)
            Localize.Term = Save.Term;
          break;

        default:
          throw new System.ArgumentOutOfRangeException("bonusTerm");
      }
    }
  }
}

using Assets.Scripts.Utils.I2Utils;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.Localization
{
  public class MatchResultLocalization : MonoBehaviour
  {
    public I2TermSelector VictoryTerm;
    public I2TermSelector DefeatTerm;
    public I2TermSelector DrawTerm;
    public Localize Localize;
  }
}

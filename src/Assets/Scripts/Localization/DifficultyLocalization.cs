using Assets.Scripts.Utils.I2Utils;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.Localization
{
  public class DifficultyLocalization : MonoBehaviour
  {
    public I2TermSelector Easy;
    public I2TermSelector Normal;
    public I2TermSelector Hard;
    public Localize Localize;
  }
}

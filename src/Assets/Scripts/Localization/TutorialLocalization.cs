/*
 * Holds I2 term selectors, set in the Inspector, for the tutorial prompts to go left, go right,
 * jump and kick.
 */
using Assets.Scripts.Utils.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Localization
{
  public class TutorialLocalization: MonoBehaviour
  {
    public I2TermSelector GoLeft;
    public I2TermSelector GoRight;
    public I2TermSelector Jump;
    public I2TermSelector Kick;
  }
}

/*
 * Holds three I2 term selectors, set in the Inspector, for the second tutorial's two steps and its
 * shoot-the-goal prompt.
 */
using Assets.Scripts.Utils.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Localization
{
  public class Tutorial2Localization: MonoBehaviour
  {
    public I2TermSelector Step1;
    public I2TermSelector Step2;
    public I2TermSelector ShootTheGoal;
  }
}

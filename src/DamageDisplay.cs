/*
 * One pooled damage number. ShowWithValue sets the text and activates the object; enabling
 * restarts the animation and signals that the display is in use, and disabling signals that it is
 * free again.
 */
using TMPro;
using UnityEngine;
using strange.extensions.signal.impl;

public class DamageDisplay : MonoBehaviour
{
  public TextMeshProUGUI DamageValueText;
  public Animator Animator;

  private readonly int _animatorHashRestart = Animator.StringToHash("Restart");
  private readonly Signal<DamageDisplay, bool> _signalOnActiveChanged = new Signal<DamageDisplay, bool>();

  public Signal<DamageDisplay, bool> SignalOnActiveChanged
  {
    get { return _signalOnActiveChanged; }
  }

  private void OnEnable()
  {
    Animator.SetTrigger(_animatorHashRestart);
    SignalOnActiveChanged.Dispatch(this, true);
  }

  private void OnDisable()
  {
    SignalOnActiveChanged.Dispatch(this, false);
  }

  public void ShowWithValue(int value)
  {
    // A value of 12 reads "-12".
    DamageValueText.text = "-" + value;
    gameObject.SetActive(true);
  }
}

/*
 * Shows a floating pop-up for an ability's stat change. ChangeDamage and ChangeArmor fill in the
 * positive or negative number and icon, then set EffectType, which passes the effect to the
 * Animator and fires its trigger. The text must be written before the setter runs, because the
 * trigger starts the animation straight away.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Assets.Scripts.HUD
{
  public class AbilityEffectPopUp : MonoBehaviour
  {
    public enum AbilityEffectType
    {
      StatIncrease,
      StatDecrease,
      Resistance,
      Heal,
      Revive,
      ResistanceGoal,
      Poison,
    }

    [SerializeField] private Animator _animator;
    [SerializeField] private TextMeshProUGUI _positiveNumber;
    [SerializeField] private Image _positiveIcon;
    [SerializeField] private TextMeshProUGUI _negativeNumber;
    [SerializeField] private Image _negativeIcon;
    [SerializeField] private Sprite _attackIcon;
    [SerializeField] private Sprite _defenseIcon;

    private readonly int _animatorHashType = Animator.StringToHash("Type");
    private readonly int _animatorHashTrigger = Animator.StringToHash("Trigger");

    private AbilityEffectType _effectType;

    public AbilityEffectType EffectType
    {
      get { return _effectType; }
      set
      {
        _effectType = value;

        if (_animator != null)
        {
          // The enum's ordinal is sent as the "Type" integer, so reordering the enum members
          // changes the value the Animator receives.
          _animator.SetInteger(_animatorHashType, (int)value);
          _animator.SetTrigger(_animatorHashTrigger);
        }
      }
    }

    public void ChangeDamage(int diff)
    {
      // A diff of zero matches neither branch, so no text is written and no animation is
      // triggered.
      if (diff > 0)
      {
        _positiveNumber.text = "+" + diff;
        _positiveIcon.sprite = _attackIcon;

        EffectType = AbilityEffectType.StatIncrease;
      }
      else if (diff < 0)
      {
        _negativeIcon.sprite = _attackIcon;
        _negativeNumber.text = diff.ToString();

        EffectType = AbilityEffectType.StatDecrease;
      }
    }

    public void ChangeArmor(int diff)
    {
      if (diff > 0)
      {
        // Armor is shown as a percentage, e.g. diff 15 gives "+15%"; a negative diff already
        // carries its minus sign, so -10 gives "-10%".
        _positiveNumber.text = "+" + diff + "%";
        _positiveIcon.sprite = _defenseIcon;

        EffectType = AbilityEffectType.StatIncrease;
      }
      else if (diff < 0)
      {
        _negativeNumber.text = diff + "%";
        _negativeIcon.sprite = _defenseIcon;

        EffectType = AbilityEffectType.StatDecrease;
      }
    }
  }
}

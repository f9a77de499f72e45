/*
 * Ability row that adds nothing to AbilityDisplay and keeps all of its behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Utils;
using I2.Loc;

public class ActiveAbilityDisplay : AbilityDisplay
{
	
}

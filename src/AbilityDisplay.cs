/*
 * Base component for one ability row on an upgrade-card screen, with a name, an icon and a
 * description panel that AbilityClick opens and closes. SetUp keeps the controller and reapplies
 * the panel's current state; it is virtual so derived rows can extend it.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using TMPro;
using I2.Loc;

/// <summary>
/// Take a look to the similar class <see cref="AbilityIconShow"/> that is used for showing functionality of card<br/>
/// <example>Ability for heroes or term for PlayerPower</example>
/// </summary>
public class AbilityDisplay : MonoBehaviour
{
	public Localize Name;
	public Image Icon;
	public GameObject description;
	public Localize descriptionText;
	public Button showBtn;

	public LocalizationParamsManager paramsDesc;

	public string ID;

	protected Assets.Scripts.Windows.UpgradeCardController cardControler;

	/// <summary>
	/// The open state is the description object's active flag; with no description it reads false
	/// and writes are ignored.
	/// </summary>
	protected bool openAbility
	{
		get
		{
			if (description == null)
			{
				return false;
			}

			return description.activeSelf;
		}

		set
		{
			if (description != null)
			{
				description.SetActive(value);
			}
		}
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	public void AbilityClick()
	{
		// The setter already applies the new state; the next line sets the same value again and,
		// unlike the setter, needs description to be assigned.
		openAbility = !openAbility;
		description.SetActive(openAbility);
	}

	public virtual void SetUp(CharacterCard card, Assets.Scripts.Windows.UpgradeCardController controller, int level, bool levelUP, int SelectedAbility)
	{
		if (description)
		{
			description.SetActive(openAbility);
		}

		cardControler = controller;
	}
}

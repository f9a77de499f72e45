/*
 * Shows a card's ability icon when the presets singleton returns a sprite for that card and hides
 * the icon otherwise; with no Icon assigned, Show does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;

namespace Assets.Scripts.Graphic.LeveledCards
{
	/// <summary>
	/// Take a look to the similar class <see cref="AbilityDisplay"/> that is used for showing ability of card
	/// </summary>
	public class AbilityIconShow : MonoBehaviour
	{
		public Image Icon;

		/// <summary>
		/// Show icon of additional functionility if it is exists
		/// </summary>
		/// <param name="card">Card with functionality</param>
		public void Show(CharacterCard card)
		{
			if (Icon)
			{
				// The sprite comes from the shared LeveledCardPresets instance, and a null result
				// means there is no ability icon to show.
				Sprite abilitySprite = Singleton<LeveledCardPresets>.Instance.GetAbilitySprite(card);
				if (abilitySprite != null)
				{
					Icon.gameObject.SetActive(true);
					Icon.sprite = abilitySprite;
				}			
				else
				{
					Icon.gameObject.SetActive(false);
				}
			}
		}
	}
}

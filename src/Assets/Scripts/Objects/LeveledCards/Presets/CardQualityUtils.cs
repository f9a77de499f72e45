/*
 * Derives shield counts from a card's cached quality, and splits a height range between two sides
 * according to their force difference.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	public class CardQualityUtils
	{
		public static int GetPlayerQuality(CharacterCardID cardID)
		{
			return CharacterCard.GetCachedCard(cardID).GetQuality();
		}

		public static int GetPlayerMaxShields(CharacterCardID cardID)
		{
			// Integer division: quality 250 gives 1 + 2 = 3 shields, and any quality below 100
			// gives 1.
			return 1 + GetPlayerQuality(cardID) / 100;
		}
		
		/// <summary>
		/// Example: force1 70, force2 40, limit 50, heights 0 to 10 give advantage 30, normalized
		/// 0.6, midpoint 5 and half range 5, so x = 2 and y = 8. Swapping the forces swaps x and y.
		/// </summary>
		public static Vector2 QualityToBrankaHeights(int force1, int force2, int forceClippingLimit, float minHeight, float maxHeight)
		{
			var height = new Vector2();

			var maxForceAdvantageLimit = forceClippingLimit;

			var forceAdvantage = force1 - force2;			
			var advantageSign = forceAdvantage > 0 ? 1 : -1;
			var clampedForceAdvantage = Mathf.Abs(forceAdvantage);
			if (clampedForceAdvantage > maxForceAdvantageLimit)
			{
				clampedForceAdvantage = maxForceAdvantageLimit;
			}

			var normalized = 1f * clampedForceAdvantage / maxForceAdvantageLimit;
			var totalRange = maxHeight - minHeight;
			var halfRange = (totalRange / 2f);
			var heightMidPoint = (minHeight + halfRange );

			height.x = heightMidPoint - halfRange * normalized * advantageSign;
			height.y = heightMidPoint + halfRange * normalized * advantageSign;
			
			return height;
		}
	}
}

/*
 * Serializable reward rule that picks either a fixed card ID or a random card of a given rarity.
 * It pairs that card with a fixed or random amount, optionally rounded down to a multiple of
 * Modulo. The three GenerateCardAmount overloads share this logic but deliver the result as a new
 * CharacterCardAmount, merged into a list, or as out values.
 */
using System;
using System.Collections.Generic;
using DorlaVia.Utils;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Objects.LeveledCards.Reward
{
	[Serializable]
	public class RandomCardAmount
	{
		public enum RewardType
		{
			Specific,
			Random
		}

		public RewardType Type;

		public Presets.RarityTag Rarity;

		public Presets.CharacterCardID CardID;

		public bool IsRandom;

		public int MaxAmount = 1;

		public bool UseModulo;

		public int Modulo = 10;

		public int Amount = 1;

		public int MinAmount;

		public bool IncludeLockedCards;

		public CharacterCardAmount GenerateCardAmount()
		{
			Presets.CharacterCardID cardID = (Type == RewardType.Specific ? CardID : GetCardWithRarity(Rarity, IncludeLockedCards));
			if (IsRandom)
			{
				var amount = MathHelper.RandomRange(MinAmount, MaxAmount);

				if (UseModulo)
				{
					// Rounds down to a multiple of Modulo: with Modulo 10, 27 becomes 20. In this
					// overload only random amounts are rounded.
					amount -= amount % Modulo;
				}
				return new CharacterCardAmount(cardID, amount);
			}
			return new CharacterCardAmount(cardID, Amount);
		}

		public void GenerateCardAmount(ref List<CharacterCardAmount> cardAmounts)
		{
			CharacterCardAmount.AddCardAmount(ref cardAmounts, GenerateCardAmount());
		}

		public void GenerateCardAmount(out Presets.CharacterCardID cardID, out long amount)
		{
			cardID = (Type == RewardType.Specific ? CardID : GetCardWithRarity(Rarity, IncludeLockedCards));

			amount = IsRandom
				? MathHelper.RandomRange(MinAmount, MaxAmount)
				: Amount;

			// Unlike the overload above, rounding here also applies to the fixed Amount.
			if (UseModulo)
			{
				amount -= amount % Modulo;
			}
		}

		private Presets.CharacterCardID GetCardWithRarity(Presets.RarityTag rarity, bool includeLockedCards)
		{
			return CardUtils.GetCardWithRarity(rarity, includeLockedCards);
		}
	}
}

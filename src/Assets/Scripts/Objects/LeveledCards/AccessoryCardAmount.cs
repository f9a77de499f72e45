/*
 * Counts accessory cards per ID and merges such counts into lists; lists built only through
 * AddCardAmount keep at most one entry per ID.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Playfab;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards
{
	[Serializable]
	public class AccessoryCardAmount : BaseCardAmount<AccessoryID>
	{
		public AccessoryCardAmount()
		{
		}

		public AccessoryCardAmount(AccessoryID cardID, int value)
		{
			this.CardID = cardID;
			this.Value = value;
		}

		public void Set(AccessoryID cardID, int value)
		{
			this.CardID = cardID;
			this.Value = value;
		}

		/// <summary>
		/// Returns a separate object, so changes to the copy leave this one untouched.
		/// </summary>
		public AccessoryCardAmount Copy()
		{
			return new AccessoryCardAmount(this.CardID, this.Value);
		}

		public static AccessoryCardAmount GetNew(AccessoryID cardID, int value)
		{
			return new AccessoryCardAmount(cardID, value);
		}

		/// <summary>
		/// Example: an ID named X with Value 3 gives X:3.
		/// </summary>
		public string ToCustomString()
		{
			string str = this.CardID.ToString();
			return str + ":" + this.Value;
		}

		/// <summary>
		/// Adds each source entry through AddCardAmount, so counts for matching IDs are summed and
		/// entries for new IDs are copied.
		/// </summary>
		public static void MergeCardAmounts(ref List<AccessoryCardAmount> destCardAmounts, List<AccessoryCardAmount> sourceCardAmounts)
		{
			for (int i = 0; i < sourceCardAmounts.Count; i++)
			{
				AccessoryCardAmount.AddCardAmount(ref destCardAmounts, sourceCardAmounts[i]);
			}
		}

		public static void AddCardAmount(ref List<AccessoryCardAmount> cardAmounts, AccessoryID cardID, int amount)
		{
			// A null list, the ANY ID, and amounts of zero or less are ignored without error.
			if (cardAmounts != null && cardID != AccessoryID.ANY && amount > 0)
			{
				for (int i = 0; i < cardAmounts.Count; i++)
				{
					AccessoryCardAmount accessoryCardAmount = cardAmounts[i];
					// Stops at the first matching entry; example: an entry with Value 2 plus an
					// amount of 3 becomes 5.
					if (accessoryCardAmount.CardID == cardID)
					{
						// Changes the entry object in place, so anyone else holding that object
						// sees the new value.
						accessoryCardAmount.Value += amount;
						return;
					}
				}
				cardAmounts.Add(new AccessoryCardAmount(cardID, amount));
			}
		}

		public static void AddCardAmount(ref List<AccessoryCardAmount> cardAmounts, AccessoryCardAmount AccessoryCardAmount)
		{
			if (cardAmounts != null && AccessoryCardAmount.CardID != AccessoryID.ANY && AccessoryCardAmount.Value > 0)
			{
				for (int i = 0; i < cardAmounts.Count; i++)
				{
					AccessoryCardAmount accessoryCardAmount = cardAmounts[i];
					if (accessoryCardAmount.CardID == AccessoryCardAmount.CardID)
					{
						accessoryCardAmount.Value += AccessoryCardAmount.Value;
						return;
					}
				}
				// Copied so that later merges into the destination do not change the source entry.
				cardAmounts.Add(AccessoryCardAmount.Copy());
			}
		}
	}
}

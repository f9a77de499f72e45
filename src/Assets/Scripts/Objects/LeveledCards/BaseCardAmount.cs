/*
 * Pairs a card ID with a count in a mutable class, so everyone sharing an entry sees changes made
 * to it in place.
 */
using Assets.Scripts.Data.Character;
using Assets.Scripts.Playfab;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards
{
	public class BaseCardAmount<TID>
	{
		public TID CardID;

		public int Value;
	}
}

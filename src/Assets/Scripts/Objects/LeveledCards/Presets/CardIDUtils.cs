/*
 * Converts character card IDs between the enum and its name string, and keeps default ID names as
 * static strings.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	public class CardIDUtils
	{
		public static string Default = "Barnetta";
		public static string DefaultSecond = "Giroud";
		public static string DefaultTutorial = "Barnetta";

		public static string ToStringID(CharacterCardID cardEnumId)
		{
			return cardEnumId.ToString();
		}

		/// <summary>
		/// Unknown names, and null or empty input, make Enum.Parse throw ArgumentException or a
		/// subtype, which is logged and mapped to Undefined.
		/// </summary>
		public static CharacterCardID ToEnum(string playerStringID)
		{
			try
			{
				return (CharacterCardID)Enum.Parse(typeof(CharacterCardID), playerStringID);
			}
			catch (ArgumentException)
			{
				Debug.LogError("ID not found: " + playerStringID);
			}
			return CharacterCardID.Undefined;
		}
		

	}
}

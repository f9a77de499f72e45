/*
 * Serializable pair of a card ID and a string Value. Setting PresetID calls UpdateStringValue, and
 * ToString returns Value.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	[System.Serializable]
	public class PlayerPresetID
	{
		[SerializeField] private CharacterCardID _presetID;
		public String Value;

		public CharacterCardID PresetID
		{
			get { return _presetID; }
			set
			{
				_presetID = value;
				UpdateStringValue();
			}
		}

		public bool SetWithValue(String value)
		{
			return true;
		}

		public void UpdateStringValue()
		{
		}

		public override String ToString()
		{
			return Value;
		}
	}
}

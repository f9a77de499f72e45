/*
 * Scene component that holds a card ID, a level and the base stats for that ID. Whenever the ID is
 * set, it rebuilds the stats and raises OnStatChange, including once at Start for the serialized
 * ID.
 */
using System;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Stats;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	[Serializable]
	public class CardPreset : MonoBehaviour, IPlayerStatsHolder
	{
		
		[SerializeField] private CharacterCardID _ID;
		
		[SerializeField] private int _level;

		[SerializeField] private PlayerStats _playerStats;
		
		public CharacterCardID ID
		{
			get { return _ID; }
			set { SetCardID(value); }
		}

		public int Level
		{
			get { return _level; }
			set { SetLevel(value); }
		}

		public PlayerStats PlayerStats
		{
			get { return _playerStats; }
		}

		public delegate void OnStatChangeAction();

		public event OnStatChangeAction OnStatChange;		
		
		public void SetCardID(CharacterCardID newCardID)
		{
			_ID = newCardID;
			_playerStats = PlayerStats.GetWithCurrentBaseStats(newCardID);
			
			if (OnStatChange != null)
			{
				OnStatChange();
			}
		}

		/// <summary>
		/// Changing the level neither rebuilds stats nor raises OnStatChange.
		/// </summary>
		public void SetLevel(int level)
		{
			_level = level;
		}

		void Start()
		{
			SetCardID(_ID);
		}
	}
}

/*
 * Card data wrapper for character cards, keyed by CharacterCardID, with all of its behaviour
 * inherited from ABaseCardData.
 */
using System;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Data.Cards
{
    [System.Serializable]
	public class CharacterCardData : ABaseCardData<Objects.LeveledCards.Presets.CharacterCardID, CharacterCardData>
	{

    }

}

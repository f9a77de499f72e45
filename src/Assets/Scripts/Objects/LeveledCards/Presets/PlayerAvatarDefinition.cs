/*
 * Serializable set of a character's avatar sprites, plus the offsets used to place hat and
 * accessory sprites.
 */
using Assets.Scripts.Objects.LeveledCards.Characters;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	
	[System.Serializable]
	public class PlayerAvatarDefinition
	{
		public Sprite HeadSprite;
		public Sprite BodySprite;
		public Sprite HandSprite;
		public Sprite AbilitySprite;
		public Sprite ActiveAbilitySprite;
		public Vector2 HatOffset;
		public Vector2 AccessoryOffset;
	}
}

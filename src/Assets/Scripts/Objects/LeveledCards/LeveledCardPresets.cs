/*
 * Holds inspector-assigned sprites, colours and localisation term selectors for character cards,
 * and maps rarity, ability, hat, accessory and class values onto them, so display code can ask one
 * shared instance instead of loading assets itself. Most lookups are switches over RarityTag or
 * linear searches through AvatarsDefinition lists. When nothing matches, they return null or throw
 * ArgumentOutOfRangeException. Overloads that take a CharacterCardID first resolve it into a
 * definition or cached card, then forward to the overload that takes a definition, so each chain
 * ends in one method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.Ability;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.I2Utils;

using UnityEngine;
using DorlaVia.Utils;


namespace Assets.Scripts.Objects.LeveledCards
{
    public class LeveledCardPresets : Singleton<LeveledCardPresets>
    {
        [Space(5)]
        public Sprite BkgForCommonCard;

		public Sprite BkgForRareCard;
		public Sprite BkgForEpicCard;

		public Sprite BkgForLegendaryCard;

		[Space(5)]
        public Color ColorForCommonCard;

		public Color ColorForRareCard;
		public Color ColorForEpicCard;

		public Color ColorForLegendaryCard;

		[Space(5)]
        public Sprite Separator2;

		public Sprite Separator3;
		public Sprite Separator4;
		public Sprite Separator5;

		[Space(5)]
        public Sprite CoolDownBarForCommonCard;

		public Sprite CoolDownBarForRareCard;
		public Sprite CoolDownBarForEpicCard;
		public Sprite CoolDownBarForLegendaryCard;

		[Space(5)]
        public Sprite StatIconKick;

		public Sprite StatIconJump;
		public Sprite StatIconSpeed;
		public Sprite StatIconPower;

		[Space(5)]
        public I2TermSelector KickTerm;

		public I2TermSelector JumpTerm;
		public I2TermSelector SpeedTerm;
		public I2TermSelector PowerTerm;

		[Space(5)]
        public I2TermSelector CommonTerm;

		public I2TermSelector RareTerm;
		public I2TermSelector EpicTerm;
		public I2TermSelector LegendaryTerm;
		public I2TermSelector HeroTerm;
		/// <summary>
		/// The hat, accessory, ability and class lookups all read lists from this object, so it
		/// must be assigned before any of them run.
		/// </summary>
		public Avatars AvatarsDefinition;

		public CharacterCardDefinition GetCardDefinition(CharacterCardID cardID)
		{
			return ABaseCardDefinition<CharacterCardID, CharacterCardDefinition>.GetCardDefinition(cardID);
		}

		public Sprite GetBackgroundSprite(CharacterCardDefinition definition)
		{
			// A definition that tests false, such as null, returns null here and never reaches the
			// rarity switch.
			if (definition)
			{
				return GetBackgroundSprite(definition.Rarity);
			}

			return null;
		}

		public Sprite GetBackgroundSprite(RarityTag rarity)
		{
			// Hero has no background field, so it reaches default and throws, while
			// GetPlayerRarityTerm does cover Hero.
			switch (rarity)
			{
				case RarityTag.Common:
					return BkgForCommonCard;
				case RarityTag.Rare:
					return BkgForRareCard;
				case RarityTag.Epic:
					return BkgForEpicCard;
				case RarityTag.Legendary:
					return BkgForLegendaryCard;
				default:
					throw new ArgumentOutOfRangeException("rarity");
			}
		}

		/// <summary>
		/// Filters every loaded definition of one card family by rarity, then keeps only those
		/// whose cached player card is unlocked. The generic constraints tie the ID, definition,
		/// data and card types of that family together, so GetCachedCard resolves within the same
		/// family.
		/// </summary>
		public List<TDef> GetUnlockedCardsAtRarity<TID, TDef, TData, TCard>(RarityTag rarity)
			where TDef : ABaseCardDefinition<TID, TDef>
			where TData : ABaseCardData<TID, TData>, new()
			where TCard : ABaseCard<TID, TDef, TData, TCard>, new()
		{
			return ABaseCardDefinition<TID, TDef>.Definitions.Where(c =>
				c.Rarity == rarity && ABaseCard<TID, TDef, TData, TCard>.GetCachedCard(c.ID).Unlocked).ToList();
		}

		internal float GetQualityScore(CharacterCardID card)
		{
			// Takes the level from the player's cached card, while the next overload lets the
			// caller supply the level.
			CharacterCard playerCard = CharacterCard.GetCachedCard(card);
			return GetQualityScore(playerCard.Definition, playerCard.Data.Level);
		}

		internal float GetQualityScore(CharacterCardID card, int level)
		{
			CharacterCardDefinition cardDefinition = GetCardDefinition(card);
			return GetQualityScore(cardDefinition, level);
		}

		internal Sprite GetCooldownBar(RarityTag rarity)
		{
			// Unlike the background and colour switches, an unmatched rarity such as Hero returns
			// null here instead of throwing.
			switch (rarity)
			{
				case RarityTag.Common:
					return CoolDownBarForCommonCard;
				case RarityTag.Rare:
					return CoolDownBarForRareCard;
				case RarityTag.Epic:
					return CoolDownBarForEpicCard;
				case RarityTag.Legendary:
					return CoolDownBarForLegendaryCard;
			}
			return null;
		}

		internal float GetQualityScore(CharacterCardDefinition card, int level)
		{
			Debug.LogError("Quality score function not implemented!");
			return 0f;
		}

		internal float GetQualityScoreAlt(CharacterCardID card)
		{
			CharacterCard playerCard = CharacterCard.GetCachedCard(card);
			return GetQualityScoreAlt(playerCard.Definition, playerCard.Data.Level);
		}

		internal float GetQualityScoreAlt(CharacterCardID card, int level)
		{
			CharacterCardDefinition cardDefinition = GetCardDefinition(card);

			return GetQualityScoreAlt(cardDefinition, level);
		}

		internal float GetQualityScoreAlt(CharacterCardDefinition card, int level)
		{
			Debug.LogError("Quality score function not implemented!");
			return 0f;
		}

		/// <summary>
		/// Returns the first entry whose hat ID matches, or null. The entry type is a value type,
		/// so the nullable wrapper carries the no-match case. The accessory lookup below works the
		/// same way.
		/// </summary>
		public HatSpriteAndID? GetHatSprite(HatID hatID)
		{
			foreach (HatSpriteAndID item in AvatarsDefinition.HatSprites)
			{
				if (item.HatID == hatID)
				{
					return item;
				}
			}
			return null;
		}

		public AccessorySpriteAndID? GetAccessorySprite(AccessoryID accessoryID)
		{
			foreach (AccessorySpriteAndID item in AvatarsDefinition.AccessorySprites)
			{
				if (item.AccessoryID == accessoryID)
				{
					return item;
				}
			}
			return null;
		}

		public Sprite GetAbilitySprite(CharacterCardDefinition definition, CharacterCardData data)
		{
			// Always passes index 0, so the result depends only on the definition's avatar.
			int index = 0;
			return GetAbilitySprite(definition, index);
		}

		public Sprite GetAbilitySprite(CharacterCardDefinition definition, int selectedIndex)
		{
			Sprite sprite = definition.AvatarDefinition.ActiveAbilitySprite;
			if (sprite != null)
			{
				return sprite;
			}

			return null;
		}

		public Sprite GetAbilitySprite(CharacterCard card)
		{
			return GetAbilitySprite(card.Definition, card.Data);
		}

		public Sprite GetAbilitySprite(CharacterCardID card)
		{
			CharacterCardDefinition cardDefinition = GetCardDefinition(card);
			// The cast to CharacterCardData selects the data overload rather than the one taking a
			// sprite index.
			return GetAbilitySprite(cardDefinition, (CharacterCardData)null);
		}

		/// <summary>
		/// Returns a term key for each ability type; None gives null and any unlisted type throws.
		/// </summary>
		public string GetPlayerDefaultAbilityTerm(AbilityType abilityType)
		{
			switch (abilityType)
			{
				case AbilityType.None:
				{
					return null;
				}
				case AbilityType.Boot:
					return "Shoe";
				case AbilityType.Farts:
					return "Fart";
				case AbilityType.Boxer:
					return "Punch";
				case AbilityType.ScorpionMagnet:
					return "ToiletBell";
				default:
					throw new ArgumentOutOfRangeException("abilityType");
			}
		}

		/// <summary>
		/// Hero reaches default and throws here too.
		/// </summary>
		public Color GetBackgroundColor(RarityTag rarity)
		{
			switch (rarity)
			{
				case RarityTag.Common:
					return ColorForCommonCard;
				case RarityTag.Rare:
					return ColorForRareCard;
				case RarityTag.Epic:
					return ColorForEpicCard;
				case RarityTag.Legendary:
					return ColorForLegendaryCard;
				default:
					throw new ArgumentOutOfRangeException("rarity");
			}
		}

		/// <summary>
		/// PlayerClassTag values start one above the RaceImage index, so class 1 maps to
		/// RaceImage[0]. A class of 0, or one past the end of the list, throws
		/// ArgumentOutOfRangeException instead of an index error. The list is read through the
		/// shared Instance rather than this object.
		/// </summary>
		public Sprite GetPlayerClassSprite(PlayerClassTag playerClass)
		{
			int index = (int)playerClass - 1;
			if (index >= 0 && index < LeveledCardPresets.Instance.AvatarsDefinition.RaceImage.Count())
			{
				return LeveledCardPresets.Instance.AvatarsDefinition.RaceImage[((int)playerClass) - 1];
			}
			throw new ArgumentOutOfRangeException("playerClass");
		}

		public I2TermSelector GetPlayerRarityTerm(RarityTag rarity)
		{
			switch (rarity)
			{
				case RarityTag.Common:
					return CommonTerm;
				case RarityTag.Rare:
					return RareTerm;
				case RarityTag.Epic:
					return EpicTerm;
				case RarityTag.Legendary:
					return LegendaryTerm;
				case RarityTag.Hero:
					return HeroTerm;
				default:
					throw new ArgumentOutOfRangeException("rarity");
			}
		}

		/// <summary>
		/// Active ability sprites are searched first, and passive ones only when PassiveInclude is
		/// true. An action listed in both lists therefore always gets the active image.
		/// </summary>
		public Sprite GetAbilitySprite(SpecialAbilityAction action, bool PassiveInclude = false)
		{
			int index = AvatarsDefinition.AbilitiesSprites.FindIndex(x => x.AbilityID == action);
			if (index != -1)
				return AvatarsDefinition.AbilitiesSprites[index].Image;

			if (PassiveInclude)
			{
				index = AvatarsDefinition.PassiveAbilitiesSprites.FindIndex(x => x.AbilityID == action);
				if (index != -1)
					return AvatarsDefinition.PassiveAbilitiesSprites[index].Image;
			}

			return null;
		}

		public Sprite GetStatSprite(StatsType stat)
		{
			return null;
		}
	}
}

/*
 * Maps rarity tags to lowercase strings; Hero and any other unlisted tag give "undefined" rather
 * than throwing.
 */
namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	public class PlayerGroupTagUtils
	{
		public static string TagToString(RarityTag tag)
		{
			switch (tag)
			{
				case RarityTag.Common:
					return "common";
				case RarityTag.Rare:
					return "rare";
				case RarityTag.Epic:
					return "epic";
				case RarityTag.Legendary:
					return "legendary";
			}

			return "undefined";
		}
	}
}

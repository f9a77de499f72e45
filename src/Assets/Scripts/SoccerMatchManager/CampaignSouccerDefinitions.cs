using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.Scripts.Data.Campaign;
using Assets.Scripts.Playfab.Data;
using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
	/// <summary>
	/// Level settings that also carry the season and match IDs.
	/// </summary>
	public class MultiplayerLevelSettings : LevelSettings, ICampaignLevelSettings
	{
		public string SeasonID { get; set; }
		public string MatchID { get; set; }
	}

	/// <summary>
	/// Pairs a campaign background ID with its sprite for Inspector setup.
	/// </summary>
	[Serializable]
	public class CampaignBackgroundDefinition
	{
		public CampaignBackgroundID ID;

		public Sprite BackgroundSprite;
	}
}

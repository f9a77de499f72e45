/*
 * Loads soccer campaign data from PlayFab title data and user data, and converts between the
 * serializable JSON classes and the live season, match and star-preset objects. In the callback
 * path, LoadUserCampaignProgressCallback first applies saved stars and collects season IDs.
 * LoadSeasonsFromServer then requests those keys, and LoadSeasonsResultCallback hands each parsed
 * SoccerSeasonData to FromSoccerSeasonData. Seasons past the saved progress get a listener that
 * loads their data once they unlock. The Overwrite* methods take JSON strings directly instead.
 * Season definitions rebuild each season's private Matches list and then reapply the star presets
 * cached in _matchStarsPresets, so the presets and definitions can arrive in either order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using Assets.Scripts.Core;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.SoccerMatchManager;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Object = System.Object;

namespace Assets.Scripts.Playfab
{
#region PLAYFAB DATA OBJECTS

#region ServerSeasonLoader Data Objects

/// <summary>
/// One match as stored in a season's title-data JSON; JsonUtility maps public fields by name, so
/// renaming a field changes the JSON key it reads and writes.
/// </summary>
[Serializable]
public class SoccerMatchData
{
	/// <summary>
	/// rMtcID not Custom means a match unlock requirement; otherwise rSsnID not Custom means a
	/// season star requirement; rStars is the star count for whichever one applies.
	/// </summary>
	public SeasonIDs.ID rSsnID;
	public CampaignMatchIDs.ID rMtcID;
	public int rStars;

	/// <summary>
	/// Any value above 0 becomes an enabled crowns requirement with the same count; 0 leaves it
	/// off.
	/// </summary>
	public int totalStars;

	/// <summary>
	/// Level 1 is the match that FromSoccerMatchData marks NoLock.
	/// </summary>
	public int lvlNum;

	/// <summary>
	/// 1 to 4 picks a fixed opponent; ToSoccerMatchData writes -1 for a random opponent, and any
	/// value outside 1..4 reads back as random.
	/// </summary>
	public int opIndex;
	public int op1lvl;
	public int op2lvl;
	public int op3lvl;
	public int op4lvl;
	/// <summary>
	/// Copied straight to and from SoccerMatch.OpponentScale.
	/// </summary>
	public float opScale;

	public int mTime;
	public int maxPU;
	public int shlds;

	/// <summary>
	/// Range copied to and from the match's AIPreset dynamic modifiers.
	/// </summary>
	public float aiModMin;
	public float aiModMax;

	/// <summary>
	/// Passed by reference in both directions, so the match and this object share one list.
	/// </summary>
	public List<LevelObjectID> lvlObjs;
}

/// <summary>
/// One season's title-data JSON, stored under the season's unique ID as the key.
/// </summary>
[Serializable]
public class SoccerSeasonData
{
	/// <summary>
	/// Season completion requirement; uses the same Custom precedence as the match requirement
	/// fields.
	/// </summary>
	public SeasonIDs.ID cSsnID;
	public CampaignMatchIDs.ID cMtcID;
	public int cStarReq;

	/// <summary>
	/// Names of the preset assets, taken from their Unity object name.
	/// </summary>
	public string psetPU;
	public string psetMS;

	/// <summary>
	/// CharacterCardID names; FromSoccerSeasonData uses Enum.Parse, which throws on a null or
	/// unknown name.
	/// </summary>
	public string op1;
	public string op2;
	public string op3;
	public string op4;

	public string mRwrd;
	public string rRwrd;
	public ChestProbability[] randChests;

	/// <summary>
	/// Matches in season order; they replace the season's private Matches list wholesale.
	/// </summary>
	public List<SoccerMatchData> matches;
}
#endregion

#region MatchStarsLoader Data Objects

/// <summary>
/// JsonUtility cannot read a top-level array, so the presets sit under the mStars key; an entry's
/// position is its season's SeasonIndex minus one.
/// </summary>
[Serializable]
public class MatchStarsPresetDataList
{
	public List<MatchStarsPresetData> mStars;
}

[Serializable]
public class MatchStarsPresetData
{
	public StarRequirementData r1;
	public StarRequirementData r2;
}

[Serializable]
public class StarRequirementData
{
	//The requirement type
	public StarRequirement.Requirement rType;
	//The value needed to achieve this star
	public int rVal;

	/// <summary>
	/// Builds a new StarRequirement each call; the data object itself is not kept.
	/// </summary>
	public StarRequirement ToStarRequirement()
	{
		return new StarRequirement
		{
			RequirementType = rType,
			RequirementValue = rVal
		};
	}
}
#endregion

#region UserDataLoader Data Objects

/// <summary>
/// Saved progress: one entry per season, in campaign order.
/// </summary>
[Serializable]
public class UserCampaignProgress
{
	public List<UserSeasonProgress> s;
}

[Serializable]
public class UserSeasonProgress
{
	/// <summary>
	/// Stars earned per match, in the season's match order.
	/// </summary>
	public List<int> m;
}

[Serializable]
public class PowerUpPresetData
{
	public List<EffectData> effects;
}

[Serializable]
public class EffectData
{
	public Objects.PowerUp.EffectType type;

	public float prob;
	public float str;
	public float dur;

	public bool bSelf;
	public bool bShld;
}
#endregion

#endregion

#region Server Season Loading

/// <summary>
/// Static loader that works through asynchronous PlayFab calls; results arrive later in the
/// callbacks, and failures are only logged.
/// </summary>
public static class ServerSeasonLoader
{
    /// <summary>
    /// Set to the unscaled time whenever a batch of seasons is requested.
    /// </summary>
    private static float startTime = 0;
	public static void LoadSeasonFromServer(string seasonId)
	{
		LoadSeasonsFromServer(new List<string>() { seasonId });
	}

	/// <summary>
	/// Every season ID becomes a title-data key, and the result is handled by
	/// LoadSeasonsResultCallback.
	/// </summary>
	public static void LoadSeasonsFromServer(IEnumerable<string> seasonIds)
	{
		// Materialized once so the list can serve as the request keys.
		var seasonIdList = seasonIds.ToList();
	    startTime = Time.unscaledTime;
		var request = new GetTitleDataRequest()
		{
			Keys = seasonIdList
		};

		PlayFabClientAPI.GetTitleData(request, LoadSeasonsResultCallback, error =>
		{
			Debug.LogError("ServerSeasonLoader.LoadSeasonsFromServer(): Failed to load seasons.\nError " +
						   error.Error + ": " + error.ErrorMessage);
		});
	}

		private static void LoadSeasonsResultCallback(GetTitleDataResult result)
		{
		    // Only keys that the result carries are handled; the JSON is applied to the existing
		    // season with that ID, and unknown IDs are logged and skipped.
		    foreach (var seasonId in result.Data.Keys)
			{
				// Parse season data
				SoccerSeasonData data = JsonUtility.FromJson<SoccerSeasonData>(result.Data[seasonId]);

                // Get season instance
                var season = SoccerCampaignsManager.Instance.GetSeason(seasonId) as SoccerSeason;
				if (season == null)
				{
					Debug.LogErrorFormat("ServerSeasonLoader.LoadSeasonsFromServer(): Failed to load season {0}.", seasonId);
					continue;
				}

				// Assign to existing season asset
				season.FromSoccerSeasonData(data);
			}
        }

	public static void LoadMatchStarsPresetsFromServer()
	{
		var request = new GetTitleDataRequest()
		{
			Keys = new List<string> {{"MatchStarsPresets"}}
		};

		PlayFabClientAPI.GetTitleData(request, LoadMatchStarsPresetsResultCallback, error =>
		{
			Debug.LogError("ServerSeasonLoader.LoadMatchStarsPresetsFromServer(): Failed to load seasons.\nError " +
						   error.Error + ": " + error.ErrorMessage);
		});
	}

	/// <summary>
	/// Season with SeasonIndex 1 reads entry 0, index 2 reads entry 1, and so on.
	/// </summary>
	public static void LoadMatchStarsPresetsResultCallback(GetTitleDataResult result)
	{
		List<MatchStarsPresetData> starPresetData = JsonUtility.FromJson<MatchStarsPresetDataList>(result.Data["MatchStarsPresets"]).mStars;

		foreach (SoccerSeason season in SoccerCampaignsManager.Instance.Seasons.Cast<SoccerSeason>())
		{
			season.MatchStarsPreset.FromMatchStarsPresetData(starPresetData[season.SeasonIndex-1]);
		}
	}

	/// <summary>
	/// Walks the seasons in order alongside the saved progress. For example, with progress
	/// {s:[{m:[3,2]}]} and a first season of 4 matches, those matches get 3, 2, 0, 0. Season two is
	/// then added as the next locked season, gets the unlock listener and has all of its matches
	/// zeroed. Both IDs are then requested from the server.
	/// </summary>
	public static void LoadUserCampaignProgressCallback(GetUserDataResult result)
	{
		ACampaignsManager campaignManager = SoccerCampaignsManager.Instance;

		List<string> seasonIds = new List<string>();
		ASeason currentSeason = campaignManager.GetFirstSeason();
		ASeasonMatch currentMatch = currentSeason.GetFirstMatch();

		// Without a saved record, currentSeason stays on the first season, so only that season is
		// loaded and every season is zeroed and listened to.
		if (result.Data.ContainsKey("CampaignProgress"))
		{
			UserDataRecord record = result.Data["CampaignProgress"];

			// Import progress data from playfab into suitable format
			List<UserSeasonProgress> seasonProgresses = JsonUtility.FromJson<UserCampaignProgress>(record.Value).s;

			// Update playfab progress locally
			foreach (UserSeasonProgress seasonProgress in seasonProgresses)
			{
				// Add season to load list
				seasonIds.Add(currentSeason.UniqueID.Value);

				// Start from the first match of this season
				currentMatch = currentSeason.GetFirstMatch();

				// Safety check
				if (seasonProgress == null) break;

				// Iterate over list 'm' containing number of stars
				foreach (int mtcStar in seasonProgress.m)
				{
					// Extra star values beyond the season's last match are ignored.
					if (currentMatch == null) break;
					currentMatch.SetNumberOfUnlockedStars(mtcStar);
					currentMatch = currentSeason.GetNextMatch(currentMatch.UniqueID.Value);
				}

				//If defined number of stars ends before matches, zero the remaining
				while (currentMatch != null)
				{
					currentMatch.SetNumberOfUnlockedStars(0);
					currentMatch = currentSeason.GetNextMatch(currentMatch.UniqueID.Value);
				}

				// Proceed to next Season
				currentSeason = campaignManager.GetNextSeason(currentSeason.UniqueID.Value);
			}
		}

		// If this season is locked it also needs to be loaded
		if (currentSeason != null)
			seasonIds.Add(currentSeason.UniqueID.Value);

		// Add star requirement delegate for all non-visited seasons and set their stars to 0
		while (currentSeason != null)
		{
			// The handler loads this season's data when it signals CampaignUnlock and then removes
			// itself.
			currentSeason.GlobalChangeSignal.AddListener(OnSeasonChangedHandler);
			currentMatch = currentSeason.GetFirstMatch();

			// Sets all stars to zero for match
			while (currentMatch != null)
			{
				currentMatch.SetNumberOfUnlockedStars(0);
				currentMatch = currentSeason.GetNextMatch(currentMatch.UniqueID.Value);
			}

			currentSeason = campaignManager.GetNextSeason(currentSeason.UniqueID.Value);
		}

		// Refresh match properties and load latest seasons
		campaignManager.RefreshLatestMatchProperties();
		// Stars are set before the request goes out; the season data then replaces the matches
		// when the asynchronous result arrives.
		LoadSeasonsFromServer(seasonIds);
	}

	#region Title data and user data given with the login

	/// <summary>
	/// The last star presets read from title data, kept so seasons made later get theirs too.
	/// </summary>
	private static List<MatchStarsPresetData> _matchStarsPresets;

	/// <summary>
	/// Reads the "MatchStarsPresets" title data ({mStars:[{r1,r2}]}) and gives each campaign season
	/// the entry at its position (SeasonIndex 1 reads entry 0); seasons past the list keep theirs.
	/// </summary>
	public static void OverwriteMatchStarsPresets(string json)
	{
		var data = JsonUtility.FromJson<MatchStarsPresetDataList>(json);
		// Unreadable or empty data leaves both the cache and the seasons unchanged.
		if (data == null || data.mStars == null)
		{
			Debug.LogError("ServerSeasonLoader.OverwriteMatchStarsPresets(): no presets in title data.");
			return;
		}
		_matchStarsPresets = data.mStars;
		ApplyMatchStarsPresets();
	}

	/// <summary>
	/// Does nothing until presets are cached. Seasons whose index falls outside the list, or whose
	/// entry is null, keep their current preset.
	/// </summary>
	private static void ApplyMatchStarsPresets()
	{
		if (_matchStarsPresets == null)
			return;

		foreach (var season in SoccerCampaignsManager.Instance.Seasons.OfType<SoccerSeason>())
		{
			int index = season.SeasonIndex - 1;
			if (index < 0 || index >= _matchStarsPresets.Count || _matchStarsPresets[index] == null)
				continue;
			// A season without a preset asset gets an in-memory instance to receive the values.
			if (season.MatchStarsPreset == null)
				season.MatchStarsPreset = ScriptableObject.CreateInstance<MatchStarsPreset>();
			season.MatchStarsPreset.FromMatchStarsPresetData(_matchStarsPresets[index]);
		}
	}

	/// <summary>
	/// Reads the "CampaignDefinition" title data, a list of seasons in campaign order
	/// (SeasonDefCondensed): per season its matches (m: n the opponent's name, o the opponent cards
	/// as card ID and level pairs), the stars that complete it (ts) and its background (bg). The
	/// other keys (eq, cRew, rMin, rMax) are the server's own. Season i overwrites the campaign's
	/// season i; missing seasons are made under the campaign manager. Matches follow each other:
	/// the first of the campaign is open, every other one needs a star in the match before it.
	/// </summary>
	public static void OverwriteSeasonDefinitionsFromTitleData(string json)
	{
		List<SeasonDefCondensed> definitions;
		try
		{
			// PlayFabSimpleJson can read a top-level list, which JsonUtility cannot; a parse
			// failure is logged and nothing changes.
			definitions = PlayFab.Json.PlayFabSimpleJson.DeserializeObject<List<SeasonDefCondensed>>(json);
		}
		catch (Exception e)
		{
			Debug.LogError("ServerSeasonLoader.OverwriteSeasonDefinitionsFromTitleData(): invalid campaign definition: " + e.Message);
			return;
		}
		if (definitions == null)
			return;

		var manager = SoccerCampaignsManager.Instance;
		// Counts across the whole campaign: if season one has 3 matches, season two starts at
		// level 4.
		int levelNumber = 1;
		// Carried across seasons, so the first match of season two requires a star in the last
		// match of season one.
		SoccerMatch previousMatch = null;
		string previousSeasonID = null;

		for (int i = 0; i < definitions.Count; i++)
		{
			var definition = definitions[i];
			// A null entry leaves season i untouched, but i still advances, so later definitions
			// keep their positions.
			if (definition == null)
				continue;

			var season = manager.GetSeason(i) as SoccerSeason;
			if (season == null)
			{
				var seasonObject = new GameObject("Season " + (i + 1));
				seasonObject.transform.SetParent(manager.transform, false);
				season = seasonObject.AddComponent<SoccerSeason>();
				manager.AddSeason(season);
			}
			if (season.UniqueID == null)
				season.UniqueID = new SeasonPresetID();
			if (string.IsNullOrEmpty(season.UniqueID.Value))
				season.UniqueID.PresetID = (SeasonIDs.ID)((int)SeasonIDs.ID.Campaign1 + i);
			if (string.IsNullOrEmpty(season.SeasonName))
				season.SeasonName = season.UniqueID.Value;

			Assets.Scripts.Data.Campaign.CampaignBackgroundID background;
			// An empty or unknown background name keeps the current background.
			if (!string.IsNullOrEmpty(definition.bg) && Enum.TryParse(definition.bg, out background))
				season.Background = background;

			if (season.CompletionSeasonRequirement == null)
				season.CompletionSeasonRequirement = new SeasonStarRequirement();
			season.CompletionSeasonRequirement.Enabled = true;
			season.CompletionSeasonRequirement.SeasonID = season.UniqueID;
			season.CompletionSeasonRequirement.StarsToUnlock = definition.ts;

			var matches = new List<SoccerMatch>();
			var matchDefinitions = definition.m ?? new List<MatchDefCondensed>();
			for (int j = 0; j < matchDefinitions.Count; j++)
			{
				// j numbers the match within its season for its ID, while levelNumber keeps
				// counting across seasons.
				var match = FromMatchDefCondensed(matchDefinitions[j], j, levelNumber++);
				if (previousMatch == null)
				{
					// Only the first match of the whole campaign is open; seasons with no matches
					// do not reset this chain.
					match.NoLock = true;
				}
				else
				{
					match.MatchRequirement.Enabled = true;
					match.MatchRequirement.SeasonID = new SeasonPresetID { Value = previousSeasonID };
					match.MatchRequirement.MatchID = new CampaignMatchPresetID { Value = previousMatch.UniqueID.Value };
					match.MatchRequirement.StarsToUnlock = 1;
				}
				matches.Add(match);
				previousMatch = match;
				previousSeasonID = season.UniqueID.Value;
			}

			// The field name is a string, so renaming SoccerSeason's Matches field breaks this at
			// run time.
			System.Reflection.FieldInfo matchesField = season.GetType().GetField("Matches",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			matchesField.SetValue(season, matches);
			// Runs after the list is set, so the season initializes from the new matches.
			season.InitializeFromMatches();
		}

		// Presets are reapplied after the refresh so that newly created seasons receive them too.
		manager.RefreshSeasons();
		ApplyMatchStarsPresets();
	}

	/// <summary>
	/// One match of a season definition: n is the opponent's name, o lists opponent card IDs each
	/// followed by its level; unknown card IDs are skipped.
	/// </summary>
	private static SoccerMatch FromMatchDefCondensed(MatchDefCondensed definition, int index, int levelNumber)
	{
		// All four requirement objects are created fresh; the caller enables only the match
		// requirement.
		var match = new SoccerMatch();
		match.UniqueID = new CampaignMatchPresetID();
		match.UniqueID.PresetID = CampaignMatchIDs.FromIndex(index);
		match.LevelNumber = levelNumber;
		match.StarsMaximum = 3;
		match.MatchRequirement = new MatchUnlockRequirement();
		match.SeasonRequirement = new SeasonStarRequirement();
		match.TotalStarRequirement = new TotalStarRequirement();
		match.CrownsRequirement = new CrownsRequirement();
		match.OpponentName = definition.n;

		var opponents = definition.o ?? new List<object>();
		// Reads (card, level) pairs; a trailing odd element is ignored. For example, [id1, 5, id2]
		// yields one opponent at level 5.
		for (int i = 0; i + 1 < opponents.Count; i += 2)
		{
			CharacterCardID cardID;
			// An unparsable card is skipped together with the level that follows it.
			if (opponents[i] == null || !Enum.TryParse(Convert.ToString(opponents[i]), out cardID))
			{
				Debug.LogErrorFormat("ServerSeasonLoader: unknown opponent card '{0}'.", opponents[i]);
				continue;
			}
			match.OpponentCards.Add(new CampaignOpponent
			{
				ID = cardID,
				BaseLevel = Convert.ToInt32(opponents[i + 1]),
				MaxCount = 1
			});
		}
		return match;
	}

	/// <summary>
	/// Reads the "CampaignRewards" title data: the stars each season reward needs, by reward
	/// position (e.g. [5,10,15]). They become the campaign's reward requirements.
	/// </summary>
	public static void ParseCampaignRewards(string json)
	{
		int[] starRequirements;
		try
		{
			starRequirements = PlayFab.Json.PlayFabSimpleJson.DeserializeObject<int[]>(json);
		}
		catch (Exception e)
		{
			Debug.LogError("ServerSeasonLoader.ParseCampaignRewards(): invalid campaign rewards: " + e.Message);
			return;
		}
		// An empty or missing array leaves the manager's requirements unchanged.
		if (starRequirements == null || starRequirements.Length == 0)
			return;

		var manager = SoccerCampaignsManager.Instance;
		manager.SetRewardStarReqs(starRequirements);
		foreach (var season in manager.Seasons)
		{
			var rewards = season.GetCampaignRewards();
			for (int i = 0; i < rewards.Count; i++)
			{
				rewards[i].CompletionSeasonRequirement.Enabled = true;
				// Reward i takes the manager's star requirement for position i at the current
				// difficulty, after SetRewardStarReqs has stored the array.
				rewards[i].CompletionSeasonRequirement.StarsToUnlock = manager.GetRewardStarReq(i, manager.CurrentDifficulty);
				rewards[i].CompletionSeasonRequirement.LinkToSourceObject(manager);
			}
		}
	}

	/// <summary>
	/// Applies the player's read-only "CampaignProgress" ({s:[{m:[stars]}]}): the stars of each
	/// match, season by season in campaign order; matches past the saved progress get 0.
	/// </summary>
	public static void OverwriteUserProgress(string json)
	{
		// Matches seasons by list index rather than walking GetNextSeason. For example, with
		// {s:[{m:[3,1]}]} and seasons of 3 and 2 matches, the stars are 3, 1, 0 and then 0, 0.
		// Missing or null progress gives all zeros.
		var progress = JsonUtility.FromJson<UserCampaignProgress>(json);
		var seasonProgresses = progress != null && progress.s != null ? progress.s : new List<UserSeasonProgress>();

		var manager = SoccerCampaignsManager.Instance;
		var seasons = manager.Seasons;
		for (int i = 0; i < seasons.Count; i++)
		{
			var stars = i < seasonProgresses.Count && seasonProgresses[i] != null ? seasonProgresses[i].m : null;
			var matches = seasons[i].GetMatches();
			for (int j = 0; j < matches.Count; j++)
			{
				matches[j].SetNumberOfUnlockedStars(stars != null && j < stars.Count ? stars[j] : 0);
			}
		}

		// Refreshes the latest-match state from the new stars before the save check.
		manager.RefreshLatestMatchProperties();
		manager.SaveIfNeeded();
	}

	#endregion

	/// <summary>
	/// Reacts only to CampaignUnlock, and unsubscribes afterwards, so each season is loaded once
	/// through this path.
	/// </summary>
	public static void OnSeasonChangedHandler(ASeason season, CampaignGlobalChangeType changeType)
	{
		if (changeType == CampaignGlobalChangeType.CampaignUnlock)
		{
			LoadSeasonFromServer(season.UniqueID.Value);
			season.GlobalChangeSignal.RemoveListener(OnSeasonChangedHandler);
		}
	}
}
#endregion

#region CampaignProgress Serialization Extensions

public static class MatchSerializationExtensions
{
	/// <summary>
	/// A match requirement takes precedence over a season requirement. When neither is enabled,
	/// both IDs are written as Custom and rStars is 0, which FromSoccerMatchData reads back as no
	/// requirement.
	/// </summary>
	public static SoccerMatchData ToSoccerMatchData(this SoccerMatch m)
	{
		MatchUnlockRequirement mReq = m.MatchRequirement;
		SeasonStarRequirement sReq = m.SeasonRequirement;

		return new SoccerMatchData
		{
			rMtcID = mReq.Enabled ? mReq.MatchID.PresetID
				: CampaignMatchIDs.ID.Custom,

			rSsnID = mReq.Enabled ? mReq.SeasonID.PresetID
					 : sReq.Enabled ? sReq.SeasonID.PresetID
					 : SeasonIDs.ID.Custom,

			rStars = mReq.Enabled ? mReq.StarsToUnlock
					 : sReq.Enabled ? sReq.StarsToUnlock
					 : 0,

			totalStars = m.CrownsRequirement.Enabled ? m.CrownsRequirement.CrownsToUnlock : 0,

			lvlNum = m.LevelNumber,

			opIndex = m.RandomOpponent ? -1 : m.OpponentIndex,

			op1lvl = m.Opponent1Level,
			op2lvl = m.Opponent2Level,
			op3lvl = m.Opponent3Level,
			op4lvl = m.Opponent4Level,

			opScale = m.OpponentScale,

			mTime = m.MatchTime,
			maxPU = m.MaxPowerUps,
			shlds = m.BaseShields,

			aiModMin = m.AIPreset.MinDynamicMod,
			aiModMax = m.AIPreset.MaxDynamicMod,

			lvlObjs = m.LevelObjects

		};
	}

	/// <summary>
	/// Not an extension method, so it can be passed to Select as a method group.
	/// </summary>
	public static SoccerMatch FromSoccerMatchData(SoccerMatchData data)
	{
		var m = new SoccerMatch();

		// Loaded matches were parsed from the Title Data Json, so create a new instance of each requirement
		// before assigning it to the match so we don't get a NullReferenceException
		m.NoLock = data.lvlNum == 1;
		m.StarsMaximum = 3;
		m.SeasonRequirement = new SeasonStarRequirement();
		m.MatchRequirement = new MatchUnlockRequirement();
		m.CrownsRequirement = new CrownsRequirement();

		// Mirrors ToSoccerMatchData's precedence: at most one of the two requirements is enabled.
		if (data.rMtcID != CampaignMatchIDs.ID.Custom)
		{
			m.MatchRequirement.Enabled = true;
			m.MatchRequirement.MatchID = new CampaignMatchPresetID();
			m.MatchRequirement.MatchID.PresetID = data.rMtcID;
			m.MatchRequirement.SeasonID = new SeasonPresetID();
			m.MatchRequirement.SeasonID.PresetID = data.rSsnID;
			m.MatchRequirement.StarsToUnlock = data.rStars;
		}
		else if (data.rSsnID != SeasonIDs.ID.Custom)
		{
			m.SeasonRequirement.Enabled = true;
			m.SeasonRequirement.SeasonID = new SeasonPresetID();
			m.SeasonRequirement.SeasonID.PresetID = data.rSsnID;
			m.SeasonRequirement.StarsToUnlock = data.rStars;
		}

		// Any positive totalStars enables a crowns requirement with the same count.
		if (data.totalStars > 0)
		{
			m.CrownsRequirement.Enabled = true;
			m.CrownsRequirement.CrownsToUnlock = data.totalStars;
		}

		m.LevelNumber = data.lvlNum;

		// The -1 written for a random opponent, along with 0 or 5, falls through to random.
		if (data.opIndex >= 1 && data.opIndex <= 4)
		{
			m.OpponentIndex = data.opIndex;
		}
		else
		{
			m.RandomOpponent = true;
		}

		m.Opponent1Level = data.op1lvl;
		m.Opponent2Level = data.op2lvl;
		m.Opponent3Level = data.op3lvl;
		m.Opponent4Level = data.op4lvl;

		m.OpponentScale = data.opScale;

		m.MatchTime = data.mTime;

		m.MaxPowerUps = data.maxPU;
		m.BaseShields = data.shlds;

		// Writes into the match's existing AIPreset rather than replacing it.
		m.AIPreset.MinDynamicMod = data.aiModMin;
		m.AIPreset.MaxDynamicMod = data.aiModMax;

		m.LevelObjects = data.lvlObjs;

		return m;
	}
}

public static class SeasonSerializationExtensions
{
	/// <summary>
	/// Uses the same requirement precedence as ToSoccerMatchData, applied to the completion
	/// requirements. Returns null when the private Matches field is not found.
	/// </summary>
	public static SoccerSeasonData ToSoccerSeasonData(this SoccerSeason s)
	{
		MatchUnlockRequirement mReq = s.CompletionMatchRequirement;
		SeasonStarRequirement sReq = s.CompletionSeasonRequirement;

		// Use reflection to access the private 'Matches' field
		System.Reflection.FieldInfo sMtcsFi = s.GetType().GetField("Matches",
			System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

		if (sMtcsFi == null)
		{
			Debug.LogError("ToSoccerSeasonData: Type 'SoccerSeason' does not contain a field called 'Matches'");
			return null;
		}

		List<SoccerMatch> matches = (List<SoccerMatch>)sMtcsFi.GetValue(s);
		return new SoccerSeasonData
		{
			cMtcID = mReq.Enabled ? mReq.MatchID.PresetID
				: CampaignMatchIDs.ID.Custom,

			cSsnID = mReq.Enabled ? mReq.SeasonID.PresetID
					 : sReq.Enabled ? sReq.SeasonID.PresetID
					 : SeasonIDs.ID.Custom,

			cStarReq = mReq.Enabled ? mReq.StarsToUnlock
					   : sReq.Enabled ? sReq.StarsToUnlock
					   : 0,

			psetPU = s.DefaultPowerUpPreset.name,
			psetMS = s.MatchStarsPreset.name,

			op1 = s.Opponent1.ToString(),
			op2 = s.Opponent2.ToString(),
			op3 = s.Opponent3.ToString(),
			op4 = s.Opponent4.ToString(),

			mRwrd = s.MatchReward.name,
			rRwrd = s.RepeatReward.name,
			randChests = s.RandomChestDefinition.Chests,

			matches = matches.Select(MatchSerializationExtensions.ToSoccerMatchData).ToList()
		};
	}

	/// <summary>
	/// Neither branch turns off a completion requirement that was already enabled; they only enable
	/// and set one. The opponent names are parsed before the matches, so a bad name throws before
	/// Matches is touched.
	/// </summary>
	public static void FromSoccerSeasonData(this SoccerSeason s, SoccerSeasonData data)
	{
		if (data.cMtcID != CampaignMatchIDs.ID.Custom)
		{
			s.CompletionMatchRequirement.Enabled = true;
			s.CompletionMatchRequirement.MatchID = new CampaignMatchPresetID() { PresetID = data.cMtcID };
			s.CompletionMatchRequirement.SeasonID = new SeasonPresetID() { PresetID = data.cSsnID };
			s.CompletionMatchRequirement.StarsToUnlock = data.cStarReq;
		}
		else if (data.cSsnID != SeasonIDs.ID.Custom)
		{
			s.CompletionSeasonRequirement.Enabled = true;
			s.CompletionSeasonRequirement.SeasonID = new SeasonPresetID() { PresetID = data.cSsnID };
			s.CompletionSeasonRequirement.StarsToUnlock = data.cStarReq;
		}

		s.Opponent1 = (CharacterCardID)Enum.Parse(typeof(CharacterCardID), data.op1);
		s.Opponent2 = (CharacterCardID)Enum.Parse(typeof(CharacterCardID), data.op2);
		s.Opponent3 = (CharacterCardID)Enum.Parse(typeof(CharacterCardID), data.op3);
		s.Opponent4 = (CharacterCardID)Enum.Parse(typeof(CharacterCardID), data.op4);

		// Use reflection to access the private 'Matches' field
		System.Reflection.FieldInfo sMtcsFi = s.GetType().GetField("Matches",
			System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

		if (sMtcsFi == null)
		{
			Debug.LogError("FromSoccerSeasonData: Type 'SoccerSeason' does not contain a field called 'Matches'");
			return;
		}

		// Replaces the whole Matches list with newly built matches.
		sMtcsFi.SetValue(s
			, data.matches.Select(MatchSerializationExtensions.FromSoccerMatchData).ToList());
	}
}

public static class MatchStarsSerializationExtensions
{
	public static StarRequirementData ToStarRequirementData(this StarRequirement s)
	{
		return new StarRequirementData
		{
			rType = s.RequirementType,
			rVal = s.RequirementValue
		};
	}

	public static MatchStarsPresetData ToMatchStarsPresetData(this MatchStarsPreset s)
	{
		return new MatchStarsPresetData
		{
			r1 = ToStarRequirementData(s.Requrement1),
			r2 = ToStarRequirementData(s.Requrement2),
		};
	}

	public static void FromMatchStarsPresetData(this MatchStarsPreset s, MatchStarsPresetData data)
	{
		// Both requirements are replaced with new objects built from the data.
		s.Requrement1 = data.r1.ToStarRequirement();
		s.Requrement2 = data.r2.ToStarRequirement();
	}
}

#endregion
}

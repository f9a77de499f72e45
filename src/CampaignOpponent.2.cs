using System;
using Assets.Scripts.Objects.LeveledCards.Presets;

/// <summary>
/// Serializable so Unity stores its fields when it is embedded in a component or asset.
/// </summary>
[Serializable]
public class CampaignOpponent
{
	public CharacterCardID ID;

	public int BaseLevel;

	public int MaxCount;
}

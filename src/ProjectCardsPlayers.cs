/*
 * A ScriptableObject asset that holds the card stat rows plus the names of their source sheet and
 * worksheet. OnEnable replaces a null array with an empty one, so readers can loop over dataArray
 * without a null check.
 */
using UnityEngine;

/// <summary>
/// Project data holder for meta card collection
/// </summary>
[System.Serializable]
public class ProjectCardsPlayers : ScriptableObject
{
    public ProjectCardsPlayersData[] dataArray;
    [HideInInspector]
    [SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector]
    [SerializeField]
    public string WorksheetName = string.Empty;

	void OnEnable()
	{
		if (dataArray == null)
		{
		    this.dataArray = new ProjectCardsPlayersData[0];
		}
	}
}

/*
 * Holds one campaign match row as private serialized fields, so Unity's serializer can fill them,
 * and exposes each field through a plain get/set property. The properties do no validation and
 * raise no events. Opponents are stored as eight fixed name and level pairs, not as an array, so
 * any code that walks them must name Opponent1 through Opponent8 and Opplvl1 through Opplvl8 one
 * by one.
 */
using System;
using DorlaVia;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Model class to hold campaign match data
/// </summary>
[Serializable]
public class CampaignSourceData
{
    /// <summary>
    /// SerializeField lets Unity serialize these private fields while other code can only reach
    /// them through the properties. Renaming a field detaches it from data already serialized under
    /// the old name unless FormerlySerializedAs is added.
    /// </summary>
    [SerializeField ]
	private int season;
	[SerializeField ]
	private int match;
	[SerializeField]
	private int stars;
	/// <summary>
	/// coinrewmin and coinrewmax are stored independently, and nothing here checks how the two
	/// values relate to each other.
	/// </summary>
	[SerializeField]
	private int coinrewmin;
	[SerializeField]
	private int coinrewmax;
	[SerializeField]
	private string chestrew;
	[SerializeField]
	private float eq;
	[SerializeField]
	private string background;
	[SerializeField]
	private string level;
	/// <summary>
	/// The eight opponent slots are separate fields, so a slot the data does not fill keeps its
	/// default value.
	/// </summary>
	[SerializeField]
	private string opponent1;
	[SerializeField]
	private int opplvl1;
	[SerializeField]
	private string opponent2;
	[SerializeField]
	private int opplvl2;
	[SerializeField]
	private string opponent3;
	[SerializeField]
	private int opplvl3;
	[SerializeField]
	private string opponent4;
	[SerializeField]
	private int opplvl4;
	[SerializeField]
	private string opponent5;
	[SerializeField]
	private int opplvl5;
	[SerializeField]
	private string opponent6;
	[SerializeField]
	private int opplvl6;
	[SerializeField]
	private string opponent7;
	[SerializeField]
	private int opplvl7;
	[SerializeField]
	private string opponent8;
	[SerializeField]
	private int opplvl8;
    
    
    /// <summary>
    /// Each property below reads or writes its backing field directly. Setting a value changes only
    /// this object and triggers no other work.
    /// </summary>
    public int Season
	{
		get { return season; }
		set { season = value; }
	}


	public int Match
	{
		get { return match; }
		set { match = value; }
	}

	public int Stars
	{
		get { return stars; }
		set { stars = value; }
	}

	public int Coinrewmin
	{
		get { return coinrewmin; }
		set { coinrewmin = value; }
	}

	public int Coinrewmax
	{
		get { return coinrewmax; }
		set { coinrewmax = value; }
	}

	public string Chestrew
	{
		get { return chestrew; }
		set { chestrew = value; }
	}

	public float Eq
	{
		get { return eq; }
		set { eq = value; }
	}

	public string Background
	{
		get { return background; }
		set { background = value; }
	}

	public string Level
	{
		get { return level; }
		set { level = value; }
	}

	public string Opponent1
	{
		get { return opponent1; }
		set { opponent1 = value; }
	}

	public int Opplvl1
	{
		get { return opplvl1; }
		set { opplvl1 = value; }
	}

	public string Opponent2
	{
		get { return opponent2; }
		set { opponent2 = value; }
	}

	public int Opplvl2
	{
		get { return opplvl2; }
		set { opplvl2 = value; }
	}

	public string Opponent3
	{
		get { return opponent3; }
		set { opponent3 = value; }
	}

	public int Opplvl3
	{
		get { return opplvl3; }
		set { opplvl3 = value; }
	}

	public string Opponent4
	{
		get { return opponent4; }
		set { opponent4 = value; }
	}

	public int Opplvl4
	{
		get { return opplvl4; }
		set { opplvl4 = value; }
	}

	public string Opponent5
	{
		get { return opponent5; }
		set { opponent5 = value; }
	}

	public int Opplvl5
	{
		get { return opplvl5; }
		set { opplvl5 = value; }
	}

	public string Opponent6
	{
		get { return opponent6; }
		set { opponent6 = value; }
	}

	public int Opplvl6
	{
		get { return opplvl6; }
		set { opplvl6 = value; }
	}

	public string Opponent7
	{
		get { return opponent7; }
		set { opponent7 = value; }
	}

	public int Opplvl7
	{
		get { return opplvl7; }
		set { opplvl7 = value; }
	}

	public string Opponent8
	{
		get { return opponent8; }
		set { opponent8 = value; }
	}

	public int Opplvl8
	{
		get { return opplvl8; }
		set { opplvl8 = value; }
	}
}

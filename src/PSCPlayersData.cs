using UnityEngine;

/// <summary>
/// Unity serializes the private SerializeField fields by their names, so renaming one drops
/// previously saved or authored values for it.
/// </summary>
[System.Serializable]
public class PSCPlayersData
{
    /// <summary>
    /// Declared explicitly so a parameterless constructor stays available to serializers if other
    /// constructors are added.
    /// </summary>
    public PSCPlayersData()
    {

    }
    [SerializeField]
    private string realname;
    public string Realname
    {
        get { return realname; }
        set { realname = value; }
    }
    [SerializeField]
    private string name;
    public string Name
    {
        get { return name; }
        set { name = value; }
    }
    [SerializeField]
    private string realteam;
    public string Realteam
    {
        get { return realteam; }
        set { realteam = value; }
    }
    [SerializeField]
    private string team;
    public string Team
    {
        get { return team; }
        set { team = value; }
    }
    /// <summary>
    /// The accessors pass values through unchecked, so prices, league and stats accept any int,
    /// including zero or negative.
    /// </summary>
    [SerializeField]
    private int coinprice;
    public int Coinprice
    {
        get { return coinprice; }
        set { coinprice = value; }
    }
    [SerializeField]
    private int diamondprice;
    public int Diamondprice
    {
        get { return diamondprice; }
        set { diamondprice = value; }
    }
    [SerializeField]
    private string rarity;
    public string Rarity
    {
        get { return rarity; }
        set { rarity = value; }
    }
    [SerializeField]
    private int league;
    public int League
    {
        get { return league; }
        set { league = value; }
    }
    [SerializeField]
    private int attack;
    public int Attack
    {
        get { return attack; }
        set { attack = value; }
    }
    [SerializeField]
    private int hp;
    public int HP
    {
        get { return hp; }
        set { hp = value; }
    }
    [SerializeField]
    private int speed;
    public int Speed
    {
        get { return speed; }
        set { speed = value; }
    }
    [SerializeField]
    private int jump;
    public int Jump
    {
        get { return jump; }
        set { jump = value; }
    }
}

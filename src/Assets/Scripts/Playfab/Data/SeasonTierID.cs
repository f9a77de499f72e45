/*
 * Season tier identifiers; Tier1 has value 0, so each tier's number is one above its value, e.g.
 * Tier15 is 14.
 */
namespace Assets.Scripts.Playfab.Data
{
    public enum SeasonTierID
    {
        Tier1,
        Tier2,
        Tier3,
        Tier4,
        Tier5,
        Tier6,
        Tier7,
        Tier8,
        Tier9,
        Tier10,
        Tier11,
        Tier12,
        Tier13,
        Tier14,
        Tier15
    }
}

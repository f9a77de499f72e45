/*
 * The season IDs of the campaigns and the multiplayer leagues: an enum for the inspector and the
 * server's records, and the string form the managers look seasons up by.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    public static class SeasonIDs
    {
        /// <summary>
        /// None is an unset inspector value; Custom (the records' default) means no season.
        /// </summary>
        public enum ID
        {
            None = -1,
            Custom = 0,
            Campaign1 = 1,
            Campaign2 = 2,
            Campaign3 = 3,
            Campaign4 = 4,
            Campaign5 = 5,
            Campaign6 = 6,
            Campaign7 = 7,
            Campaign8 = 8,
            Campaign9 = 9,
            Campaign10 = 10,
            League1 = 101,
            League2 = 102,
            League3 = 103,
            League4 = 104,
            League5 = 105,
            League6 = 106,
            League7 = 107,
            League8 = 108,
            League9 = 109,
            League10 = 110
        }

        private const string CampaignPrefix = "_camp";
        private const string LeaguePrefix = "_lg";

        /// <summary>
        /// Campaign1 gives "_camp1" and League3 "_lg3"; None and Custom give an empty string.
        /// </summary>
        public static string ToString(ID id)
        {
            int value = (int)id;
            if (value >= (int)ID.League1)
            {
                return LeaguePrefix + (value - (int)ID.League1 + 1);
            }
            if (value >= (int)ID.Campaign1)
            {
                return CampaignPrefix + value;
            }
            return string.Empty;
        }
    }
}

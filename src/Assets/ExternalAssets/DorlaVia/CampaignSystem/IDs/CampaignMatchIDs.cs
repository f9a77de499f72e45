/*
 * The match IDs inside a season: an enum for the inspector and the server's records, and the string
 * form ("_cmat1", "_cmat2", ...) the seasons look matches up by.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    public static class CampaignMatchIDs
    {
        /// <summary>
        /// None is an unset inspector value; Custom (the records' default) means no match.
        /// </summary>
        public enum ID
        {
            None = -1,
            Custom = 0,
            CampMatch1 = 1,
            CampMatch2 = 2,
            CampMatch3 = 3,
            CampMatch4 = 4,
            CampMatch5 = 5,
            CampMatch6 = 6,
            CampMatch7 = 7,
            CampMatch8 = 8,
            CampMatch9 = 9,
            CampMatch10 = 10,
            CampMatch11 = 11,
            CampMatch12 = 12,
            CampMatch13 = 13,
            CampMatch14 = 14,
            CampMatch15 = 15,
            CampMatch16 = 16,
            CampMatch17 = 17,
            CampMatch18 = 18,
            CampMatch19 = 19,
            CampMatch20 = 20
        }

        private const string Prefix = "_cmat";

        /// <summary>
        /// CampMatch5 gives "_cmat5"; None and Custom give an empty string.
        /// </summary>
        public static string ToString(ID id)
        {
            if ((int)id >= (int)ID.CampMatch1)
            {
                return Prefix + (int)id;
            }
            return string.Empty;
        }

        /// <summary>
        /// The ID of the match at a zero-based position in its season: 0 gives CampMatch1.
        /// </summary>
        public static ID FromIndex(int index)
        {
            return (ID)(index + 1);
        }
    }
}

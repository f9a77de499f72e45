/*
 * The codes the clan cloud functions answer with in FailID (0 when the call succeeded).
 */
namespace Assets.Scripts.Data.Multiplayer
{
    public static class ClanErrorCode
    {
        public const int OK = 0;

        /// <summary>The player is already in a clan.</summary>
        public const int UserAlreadyInClan = 102;

        /// <summary>The clan has no free place.</summary>
        public const int ClanFull = 107;

        /// <summary>The clan has given all the cards it may give in this period.</summary>
        public const int DonationsLimitReached = 120;

        /// <summary>The player has given all the cards they may give in this period.</summary>
        public const int PlayerDonationLimitReached = 121;

        /// <summary>The player does not have the card asked for.</summary>
        public const int CardNotInCollection = 122;

        /// <summary>The player has already given to this request.</summary>
        public const int PlayerAlredeyDonated = 123;

        /// <summary>A new donation period began since the request was read.</summary>
        public const int NewPeriod = 124;

        /// <summary>A new day began since the request was read.</summary>
        public const int NewDay = 125;
    }
}

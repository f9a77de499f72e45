/*
 * A clan member's open request for cards of one kind, as the server keeps it on the member's
 * CardsDonation object: who asked, for which card, how many were asked for, given and already
 * claimed, and when the request runs out.
 */
using System;

namespace Assets.Scripts.Data.Multiplayer
{
    [Serializable]
    public class ClanCardDonation
    {
        /// <summary>
        /// PlayFab id of the member who asked.
        /// </summary>
        public string UserID;
        public string CardID;
        public int Requested;
        public int Donated;

        /// <summary>
        /// How many of the donated cards the member has taken into the collection.
        /// </summary>
        public int Claimed;

        /// <summary>
        /// When the request runs out, in seconds since 1970 (UTC).
        /// </summary>
        public int Expire;
    }
}

/*
 * Holds the clan configuration tables (unlock level, request limits per clan level and rarity,
 * donation limits) plus two caches that keep fetched clan lists and donations for a short time. A
 * cache counts as valid only while it holds data, is not marked dirty and is younger than its
 * lifetime, measured with Time.time. Lookups by clan level clamp the index into the table, so
 * out-of-range levels reuse the first or last row.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// This is a struct, so a copy carries its own timestamp and dirty flag. Calling SetDirty on a
    /// local copy leaves the field on ClanDefinitionAndData unchanged.
    /// </summary>
    public struct CachedClanLeaderboard
    {
        float TimeStamp;

        /// <summary>
        /// Is data still valid, or need refreshing
        /// </summary>
        public bool IsValid()
        {
            // The cache stays valid for 120 seconds of Time.time: data stored at 50.0 is valid
            // through 170.0. Time.time is scaled time, so a time scale of zero stops this clock,
            // and a default-constructed cache is invalid because Clans is null.
            return Clans != null && !Dirty && TimeStamp + 120 >= Time.time;
        }

        /// <summary>
        /// Storing data clears Dirty and restarts the timer. The list is kept by reference, so
        /// later edits to it show through the cache.
        /// </summary>
        public void SetCatchData(List<ClanSimpleData> clans, bool leaderboard)
        {
            Dirty = false;
            TimeStamp = Time.time;
            Leaderboard = leaderboard;

            Clans = clans;
        }
        public void SetDirty(bool dirty = true)
        {
            Dirty = dirty;
        }

        bool Dirty;
        bool Leaderboard;

        public List<ClanSimpleData> Clans;
        /// <summary>
        /// holds if this leaderboard
        /// </summary>
        public bool IsLeaderBoard()
        {
            return Leaderboard;
        }
    }

    public struct CachedDonations
    {
        /// <summary>
        /// Is data still valid, or need refreshing
        /// </summary>
        public bool IsValid()
        {
            // Same rule as the leaderboard cache with a 30 second lifetime: data stored at 10.0 is
            // valid through 40.0.
            return Donations != null && !Dirty && TimeStamp + 30 >= Time.time;
        }

        public void SetCatchData(List<ClanCardDonation> donations)
        {
            Dirty = false;
            TimeStamp = Time.time;

            Donations = donations;
        }
        public void SetDirty(bool dirty = true)
        {
            Dirty = dirty;
        }

        bool Dirty;
        float TimeStamp;

        public List<ClanCardDonation> Donations;
    }

    [Serializable]
    public class ClanDefinitionAndData
    {
        /// <summary>
        /// Stays 6 until CopyFrom or deserialization overwrites it.
        /// </summary>
        public int ClanUnlockLevel = 6;
        public int[] ConvertUnit;
        /// <summary>
        /// A jagged table indexed first by clan level and then by rarity, where each value is a
        /// request limit. A 0 leaves that rarity out of the filter flags.
        /// </summary>
        public int[][] Request;
        public int[] Donation;
        public string DonationMessage;
        public CachedClanLeaderboard clanLeaderBoard;
        public CachedDonations donationsCached;
        /// <summary>
        /// CopyFrom leaves Donated and both caches untouched.
        /// </summary>
        public int Donated { get; set; }

        /// <summary>
        /// Copies the array references, not their contents, so both objects share the same tables
        /// afterwards.
        /// </summary>
        public void CopyFrom(ClanDefinitionAndData source)
        {
            ConvertUnit = source.ConvertUnit;
            Request = source.Request;
            Donation = source.Donation;
            DonationMessage = source.DonationMessage;
            ClanUnlockLevel = source.ClanUnlockLevel;
        }
        /// <summary>
        /// Builds a bit mask with bit i set when the limit at rarity index i is nonzero. For
        /// example, limits {0, 3, 0, 1} set bits 1 and 3, giving 2 + 8 = 10.
        /// </summary>
        public int GetRequestRarityFilterFlagsAtClanLevel(int clanLevel)
        {
            int rarityFilter = 0;

            // bit of cheating with a ray case. Cast it to 1 prepend 0s by the amount bits we need to set.
            // then binary OR it with the value.
            int[] limits = GetRequestLimitsByClanLevel(clanLevel);
            for (int i = 0; i < limits.Length; ++i)
            {
                if (limits[i] != 0)
                {
                    rarityFilter |= 1 << i;
                }
            }
            return rarityFilter;
        }

        public int GetRequestLimitByRarityAndClanLevel(RarityTag rarity, int clanLevel)
        {
            int[] r = GetRequestLimitsByClanLevel(clanLevel);
            // The rarity's int value is clamped as well, so a rarity past the end of the row uses
            // its last column. For an empty row, Mathf.Clamp(x, 0, -1) returns -1 and the indexing
            // throws.
            return r[Mathf.Clamp((int)rarity, 0, r.Length - 1)];
        }

        public int[] GetRequestLimitsByClanLevel(int clanLevel)
        {
            // Clan levels of 0 and below use the first row, and levels past the end use the last
            // row: with three rows, level 7 reads Request[2]. The donation lookup below clamps the
            // same way.
            return Request[Mathf.Clamp(clanLevel, 0, Request.Length - 1)];
        }
        public int GetDonationLimitByClanLevel(int clanLevel)
        {
            return Donation[Mathf.Clamp(clanLevel, 0, Donation.Length - 1)];
        }
    }

}

/*
 * The server's record of one chest slot: which chest it holds, the contents the server rolled when
 * the chest was added, and the slot's unlock timer. UT is the unlock time in seconds; StartTime
 * and Duration are the running timer, StartTime in Unix seconds and 0 when the timer has not been
 * started. The record travels as JsonUtility JSON, so its fields keep the server's names.
 */
using System;
using Assets.Scripts.Objects.Chests;

namespace Assets.Scripts.Playfab.Data
{
    [Serializable]
    public class ChestSlotReward
    {
        /// <summary>
        /// One rolled content entry: a server currency code, card, hat or accessory name, and how
        /// many.
        /// </summary>
        [Serializable]
        public class Content
        {
            public string ID;
            public int Amount;
        }

        public ChestSlotID SlotId;
        public ChestID ChestId;
        public int UT;
        public int StartTime;
        public int Duration;

        public Content[] Currs = new Content[0];
        public Content[] Cards = new Content[0];
        /// <summary>
        /// May be null in records written before chests held equipment.
        /// </summary>
        public Content[] Hats;
        public Content[] Accessories;
        /// <summary>
        /// Coins offered as the video gift when the chest is opened.
        /// </summary>
        public int Gift;

        /// <summary>
        /// True while the started timer has time left.
        /// </summary>
        public bool IsRunning()
        {
            return StartTime > 0 && Now() < (long) StartTime + Duration;
        }

        /// <summary>
        /// True once the started timer has run out, so the chest can be opened.
        /// </summary>
        public bool IsClaimable()
        {
            return StartTime > 0 && Now() >= (long) StartTime + Duration;
        }

        /// <summary>
        /// Starts the unlock now, for the slot's full unlock time.
        /// </summary>
        public void StartTimer()
        {
            StartTime = (int) Now();
            Duration = UT;
        }

        public void RemoveTimer()
        {
            StartTime = 0;
            Duration = 0;
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}

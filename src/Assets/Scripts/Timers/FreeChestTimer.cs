/*
 * Follows the timer of the shop's free chest. The chest can be taken while its timer is expired;
 * every change of the timer's state is announced through the static OnFreeChestChange, which the
 * shop badges listen to.
 */
using DorlaVia.Timer;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Timers
{
    public class FreeChestTimer : TimerController
    {
        /// <summary>
        /// The timer of the first free chest, shared by every view of it.
        /// </summary>
        public static string Timer1ID = "freeChest1ID";

        private static Signal _onFreeChestChange;

        /// <summary>
        /// Dispatched whenever a free chest timer changes state. Created on first access, so
        /// listeners can subscribe before any timer view exists.
        /// </summary>
        public static Signal OnFreeChestChange
        {
            get
            {
                if (_onFreeChestChange == null)
                {
                    _onFreeChestChange = new Signal();
                }

                return _onFreeChestChange;
            }
        }

        protected override void OnEnable()
        {
            if (string.IsNullOrEmpty(TimerID))
            {
                TimerID = Timer1ID;
            }
            base.OnEnable();
        }

        protected override void OnStateChange(TimerState newState)
        {
            OnFreeChestChange.Dispatch();
        }
    }
}

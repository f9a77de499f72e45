/*
 * Extends TimerManager so the special offer timers component can be reached statically through the
 * shared instance.
 */
using Assets.Scripts.Playfab;
using DorlaVia.Timer;

namespace Assets.Scripts.Timers
{
    public class QUAROVIOTimerManager : TimerManager
    {
        #region Properties and data vars 
        public ServerSpecialOfferTimers ServerSpecialOfferTimers;

        public static ServerSpecialOfferTimers ServerSpecialOfferTimersRef
        {
            // Returns null when there is no manager. The cast throws InvalidCastException if
            // Instance is some other TimerManager type.
            get { return Instance != null ? ((QUAROVIOTimerManager)Instance).ServerSpecialOfferTimers : null; }
        }

        #endregion
    }
}

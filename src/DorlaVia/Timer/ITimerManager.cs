/*
 * The named timers of the game. A timer is created with a duration and runs on the clock until it
 * expires; an expired timer stays defined (and expired) until it is removed or created again.
 */
namespace DorlaVia.Timer
{
    public interface ITimerManager
    {
        /// <summary>
        /// Starts (or restarts) the timer with the ID for the given seconds; zero or less creates it
        /// already expired.
        /// </summary>
        void CreateTimer(string timerID, double durationInSeconds, string param = null);

        void RemoveTimer(string timerID);

        bool IsTimerDefined(string timerID);
        bool IsTimerRunning(string timerID);
        bool IsTimerExpired(string timerID);

        /// <summary>
        /// Makes a running timer expire now; other timers are left as they are.
        /// </summary>
        void SetExpiredIfRunning(string timerID);
        void SetExpiredIfRunning(TimerInfoSO timerInfo);

        /// <summary>
        /// Lets a running timer run out after the given seconds from now instead.
        /// </summary>
        void ChangeTimerDurationIfRunning(string timerID, double durationInSeconds);

        /// <summary>
        /// The timer with the ID, running or expired; null when it is not defined.
        /// </summary>
        TimerInfoSO GetTimerInfo(string timerID);

        /// <summary>
        /// The timer with the ID while it runs; null otherwise.
        /// </summary>
        TimerInfoSO GetRunningTimerInfo(string timerID);

        /// <summary>
        /// Seconds until the timer runs out; zero for an expired or missing one.
        /// </summary>
        double GetTimerExpirationDuration(TimerInfoSO timerInfo);

        /// <summary>
        /// The remaining time as countdown text.
        /// </summary>
        string GetTimerExpirationDurationFormat(TimerInfoSO timerInfo);

        /// <summary>
        /// The clock the timers run on: the current UTC time in ticks.
        /// </summary>
        long GetCurrentTicks();
    }
}

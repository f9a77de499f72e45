/*
 * The scene's access point to the named timers: tm holds them, loaded from the saved data on first
 * use.
 */
using DorlaVia.Utils;

namespace DorlaVia.Timer
{
    public class TimerManager : Singleton<TimerManager>
    {
        private ITimerManager _timers;

        protected TimerManager()
        {
        }

        public ITimerManager tm
        {
            get
            {
                if (_timers == null)
                {
                    _timers = new SavedTimers();
                }
                return _timers;
            }
        }
    }
}

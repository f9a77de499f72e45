/*
 * One named timer as it is saved: its ID, an optional parameter telling what it is running for,
 * and the UTC times (in ticks) it was started and runs out.
 */
using System;

namespace DorlaVia.Timer
{
    [Serializable]
    public class TimerInfoSO
    {
        public string ID;
        public string Param;
        public long StartTicks;
        public long EndTicks;
    }
}

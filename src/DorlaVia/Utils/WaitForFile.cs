/*
 * A coroutine wait that lasts until a file exists and can be opened, or until a timeout passes,
 * whichever comes first.
 */
using UnityEngine;

namespace DorlaVia.Utils
{
    public class WaitForFile : CustomYieldInstruction
    {
        private readonly string _path;
        private readonly float _giveUpTime;

        /// <summary>
        /// The timeout is in real seconds, so a paused game still gives up in time.
        /// </summary>
        public WaitForFile(string path, float timeout)
        {
            _path = path;
            _giveUpTime = Time.realtimeSinceStartup + timeout;
        }

        public override bool keepWaiting
        {
            get
            {
                if (Time.realtimeSinceStartup >= _giveUpTime)
                {
                    return false;
                }
                return FileHelper.IsFileLocked(_path) != null;
            }
        }
    }
}

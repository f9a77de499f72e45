/*
 * Relays each call of its public AnimationEvent method to the listeners of SignalEventRecieved.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    public class AnimationEventReciever : MonoBehaviour
    {
        private readonly Signal _signalEventRecieved = new Signal();

        public Signal SignalEventRecieved {
            get { return _signalEventRecieved; }
        }

        public void AnimationEvent() {
            _signalEventRecieved.Dispatch();
        }
    }
}

/*
 * Exposes five StrangeIoC signals for listeners, and five parameterless public methods that an
 * upgrade-screen animation clip can call by name at a chosen frame to raise them. Each signal is
 * created lazily the first time its property is read. Both subscribers and the dispatch methods go
 * through that property, so they always share one instance whichever side comes first.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Objects.PlayerUpgrade{

    public class UpgradingAnimEvents : MonoBehaviour
    {
        private Signal _signalOnShowedBonusJump;
        public Signal SignalOnShowedBonusJump
        {
            get
            {
                if(_signalOnShowedBonusJump == null)
                {
                    _signalOnShowedBonusJump = new Signal();
                }

                return _signalOnShowedBonusJump;
            }
        }

        private Signal _signalOnBonusStrenght;
        public Signal SignalOnBonusStrenght
        {
            get
            {
                if(_signalOnBonusStrenght == null)
                {
                    _signalOnBonusStrenght = new Signal();
                }

                return _signalOnBonusStrenght;
            }
        }

        private Signal _signalOnShowedBonusSpeed;
        public Signal SignalOnShowedBonusSpeed
        {
            get
            {
                if(_signalOnShowedBonusSpeed == null)
                {
                    _signalOnShowedBonusSpeed = new Signal();
                }

                return _signalOnShowedBonusSpeed;
            }
        }

        private Signal _signalOnCardNum;
        public Signal SignalOnCardNum
        {
            get
            {
                if(_signalOnCardNum == null)
                {
                    _signalOnCardNum = new Signal();
                }

                return _signalOnCardNum;
            }
        }

        private Signal _signalOnContinueButton;
        public Signal SignalOnContinueButton
        {
            get
            {
                if(_signalOnContinueButton == null)
                {
                    _signalOnContinueButton = new Signal();
                }

                return _signalOnContinueButton;
            }
        }

        public void ShowedBonusSpeed()
        {
            SignalOnShowedBonusSpeed.Dispatch();
        }

        public void ShowedBonusStrength()
        {
            // The pairing is not by name: ShowedBonusStrength raises SignalOnBonusStrenght and
            // ShowedCardStats raises SignalOnCardNum, so listeners must subscribe to those
            // signals.
            SignalOnBonusStrenght.Dispatch();
        }

        public void ShowedBonusJump()
        {
            SignalOnShowedBonusJump.Dispatch();
        }

        public void ShowedCardStats()
        {
            SignalOnCardNum.Dispatch();
        }

        public void ShowedContinueButton()
        {
            SignalOnContinueButton.Dispatch();
        }

    }
}

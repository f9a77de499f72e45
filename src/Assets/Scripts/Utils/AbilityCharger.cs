/*
 * Tracks the charge time of one ability. The owner calls Charge each frame; it adds frame time
 * until CurrentTime reaches MaxTime, then sets Ready once. Listeners learn of changes through two
 * StrangeIoC signals: one for charge changes, one for a new ability. Finish jumps the charge near
 * its end, and Restart empties it again.
 */
namespace Assets.Scripts.Utils {
    using Assets.Scripts.Objects.Ability;
    using strange.extensions.signal.impl;
    using System;
    using System.Linq;
    using UnityEngine;

    public class AbilityCharger : MonoBehaviour {

        public bool Ready;
        [SerializeField] private float _maxTime;
        [SerializeField] private float _currentTime;

        private Signal<AbilityCharger> _onChargeUpdateSignal = new Signal<AbilityCharger>();
        private Signal<AbilityCharger> _onAbilityChangeSignal = new Signal<AbilityCharger>();

        public float MaxTime {
            get {
                return this._maxTime;
            }
            private set {
                this._maxTime = value;
            }
        }

        public float CurrentTime {
            get {
                return this._currentTime;
            }
            private set {
                this._currentTime = value;
            }
        }

        /// <summary>
        /// CurrentTime over MaxTime, e.g. 2.5 of 5 gives 0.5; it can pass 1 because the last Charge
        /// may overshoot, such as 4.99 plus 0.02 giving 1.002.
        /// </summary>
        public float Progress {
            get {
                return this._currentTime / this.MaxTime;
            }
        }

        public Ability Ability { get; private set; }

        public Signal<AbilityCharger> OnChargeUpdateSignal {
            get {
                return this._onChargeUpdateSignal;
            }
        }

        public Signal<AbilityCharger> OnAbilityChangeSignal {
            get {
                return this._onAbilityChangeSignal;
            }
        }

        private void Start() {
            this.Ready = false;
        }

        /// <summary>
        /// Changes the ability and the maximum only; CurrentTime and Ready keep their values.
        /// </summary>
        public void Initialize(Ability ability, float maxTime) {
            this.Ability = ability;
            this.MaxTime = maxTime;
            this._onAbilityChangeSignal.Dispatch(this);
        }

        /// <summary>
        /// Below the maximum, each call adds deltaTime and dispatches. Once full, only the first
        /// call sets Ready and dispatches, and later calls do nothing.
        /// </summary>
        public void Charge() {
            if (this.CurrentTime < this.MaxTime) {
                this.CurrentTime += Time.deltaTime;
                this._onChargeUpdateSignal.Dispatch(this);
            } else if (!this.Ready) {
                this.Ready = true;
                this._onChargeUpdateSignal.Dispatch(this);
            }
        }

        /// <summary>
        /// Puts the charge delay seconds short of full, clamped at zero, e.g. max 10 and delay 3
        /// give 7. It dispatches nothing and does not change Ready.
        /// </summary>
        public void Finish(int delay = 0) {
            this.CurrentTime = Mathf.Max(this._maxTime - delay, 0f);
        }

        /// <summary>
        /// Empties the charge, clears Ready and notifies listeners so displays reset.
        /// </summary>
        public void Restart() {
            this.Ready = false;
            this.CurrentTime = 0f;
            this._onChargeUpdateSignal.Dispatch(this);
        }
    }
}

/*
 * Combines the alert state of every IAlertHint found under AlertHintsParent into one badge and one
 * signal, and is itself an IAlertHint. The children are found once in Awake. While the view is
 * shown, any child state change makes the group recompute and forward its own state. The group
 * counts as alerting when at least one child is alerting.
 */
using DorlaVia.View.Behaviour;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints {
    public class AlertHintsGroup : ABaseViewBehaviour, IAlertHint {
        public Transform AlertHintsParent;
        public GameObject Hint;

        private IAlertHint[] _alertHints;
        private readonly Signal<bool> _signalAlertStateChanged = new Signal<bool>();

        /// <summary>
        /// Collected once, so hints added under the parent later are not included.
        /// GetComponentsInChildren also includes components on AlertHintsParent itself; the group's
        /// own IAlertHint is left out.
        /// </summary>
        private void Awake() {
            if (AlertHintsParent != null) {
                _alertHints = System.Array.FindAll(AlertHintsParent.GetComponentsInChildren<IAlertHint>(), h => !ReferenceEquals(h, this));
            }
        }

        /// <summary>
        /// Subscribes on show and unsubscribes in OnHideView, so children only drive the badge
        /// while the view is visible. Refresh then syncs the badge with the current child states.
        /// </summary>
        protected internal override void OnShowView(BaseParentViewBehaviour parentView) {
            base.OnShowView(parentView);

            if (_alertHints != null) {
                foreach (var alertHint in _alertHints) {
                    if (alertHint != null && alertHint.SignalAlertStateChanged != null) {
                        alertHint.SignalAlertStateChanged.AddListener(OnChildAlertStateChanged);
                    }
                }
            }
            Refresh();
        }

        /// <summary>
        /// Returns the state it applied so that callers can forward it without evaluating the
        /// children a second time.
        /// </summary>
        private bool Refresh() {
            var newState = IsAlertActive;
            Hint.SetActive(newState);
            
            return newState;
        }

        /// <summary>
        /// Ignores the value sent by the child and recomputes over all children. For example, one
        /// child turning off while another is still on keeps the group on.
        /// </summary>
        private void OnChildAlertStateChanged(bool obj) {
            var newState = Refresh();
            SignalAlertStateChanged.Dispatch(newState);
        }

        /// <summary>
        /// Mirrors the subscriptions made in OnShowView.
        /// </summary>
        protected internal override void OnHideView(BaseParentViewBehaviour parentView) {
            base.OnHideView(parentView);
            
            if (_alertHints != null) {
                foreach (var alertHint in _alertHints) {
                    if (alertHint != null && alertHint.SignalAlertStateChanged != null) {
                        alertHint.SignalAlertStateChanged.RemoveListener(OnChildAlertStateChanged);
                    }
                }
            }
        }

        /// <summary>
        /// True if any child alerts. With no parent set, or an empty parent, it is false.
        /// </summary>
        public bool IsAlertActive {
            get {
                if (_alertHints == null) return false;
                
                foreach (var alertHint in _alertHints) {
                    if (alertHint.IsAlertActive) {
                        return true;
                    }
                }

                return false;
            }
        }
        public Signal<bool> SignalAlertStateChanged => _signalAlertStateChanged;
    }
}

using DorlaVia.View.Behaviour;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints
{
    /// <summary>
    /// Script for the red circle group inside icons for decorating alert events
    /// Instead of rewriting code for each one of the red circle groups,
    /// this script allows multiple hints inside of one red circle group (which is kinda weird...)
    /// </summary>
    public class AlertHintsGroup : ABaseViewBehaviour, IAlertHint
    {
        public Transform AlertHintsParent;
        public GameObject Hint;

        IAlertHint[] _alertHints;

        readonly Signal<bool> _signalAlertStateChanged = new Signal<bool>();
        public Signal<bool> SignalAlertStateChanged => _signalAlertStateChanged;

        void Awake()
        {
            if (AlertHintsParent != null)
            {
                // Children are collected once; hints added later are not tracked, and this group's
                // own IAlertHint is left out even if it sits under the parent.
                _alertHints = System.Array.FindAll(AlertHintsParent.GetComponentsInChildren<IAlertHint>(), h => !ReferenceEquals(h, this));
            }
        }

        public override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);

            if (_alertHints != null)
            {
                foreach (IAlertHint alertHint in _alertHints)
                {
                    if (alertHint?.SignalAlertStateChanged != null)
                    {
                        // Listeners only live while the view is shown and are removed in
                        // OnHideView to avoid duplicate subscriptions.
                        alertHint.SignalAlertStateChanged.AddListener(OnChildAlertStateChanged);
                    }
                }
            }

            // Refreshes on show, because child changes while hidden were not heard.
            Refresh();
        }

        bool Refresh()
        {
            bool showHint = IsAlertActive;
            Hint.SetActive(showHint);

            return showHint;
        }

        void OnChildAlertStateChanged(bool obj)
        {
            bool showHint = Refresh();
            // Dispatches the group's combined state, not the child's value.
            SignalAlertStateChanged.Dispatch(showHint);
        }

        public override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);

            if (_alertHints != null)
            {
                foreach (IAlertHint alertHint in _alertHints)
                {
                    if (alertHint?.SignalAlertStateChanged != null)
                    {
                        alertHint.SignalAlertStateChanged.RemoveListener(OnChildAlertStateChanged);
                    }
                }
            }
        }

        public bool IsAlertActive
        {
            get
            {
                // Without a parent set, the group never reports an alert.
                if (_alertHints == null)
                {
                    return false;
                }

                foreach (IAlertHint alertHint in _alertHints)
                {
                    if (alertHint.IsAlertActive)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}

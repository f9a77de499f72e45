/*
 * Abstract base for buttons that switch between ButtonStateDef states, each giving an interactable
 * flag and a set of GameObjects to show. Subclasses supply ResetToDefaultState and may override
 * OnButtonClicked. The click listener is tied to the view's show and hide events rather than to
 * enable and disable.
 */
using Assets.Scripts.Graphic.LeveledCards;
using DorlaVia.View.Behaviour;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    [System.Serializable]
    public class ButtonStateDef
    {
        public bool Interactable;
        public GameObject[] GameObjects;
    }
    
    public abstract class ButtonStateController : ReactToHighlightedCardBehaviour
    {
        public Button Button;

        /// <summary>
        /// NonSerialized keeps this out of serialization, so the first SetState has no previous
        /// objects to hide.
        /// </summary>
        [System.NonSerialized] private ButtonStateDef _lastState;

        protected abstract void ResetToDefaultState();

        /// <summary>
        /// The reset comes before the base call, so every showing starts from the subclass's
        /// default state.
        /// </summary>
        internal override protected void OnShowView(BaseParentViewBehaviour parentView)
        {
            ResetToDefaultState();
            base.OnShowView(parentView);
            if (Button != null)
            {
                Button.onClick.AddListener(OnButtonClicked);
            }
        }

        internal override protected void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnButtonClicked);
            }
        }

        /// <summary>
        /// The old state's objects are hidden before the new ones are shown, so objects listed in
        /// both end up active. A null state only hides the old objects, leaves interactable
        /// unchanged and is recorded as the last state.
        /// </summary>
        protected void SetState(ButtonStateDef state)
        {
            if (_lastState != null)
            {
                SetStateGameObjectsActive(_lastState, false);
            }

            if (state != null)
            {
                if (Button != null)
                {
                    Button.interactable = state.Interactable;
                }
                SetStateGameObjectsActive(state, true);
            }

            _lastState = state;
        }

        protected void SetStateGameObjectsActive(ButtonStateDef state, bool active)
        {
            if (state != null && state.GameObjects != null)
            {
                foreach (var go in state.GameObjects)
                {
                    if (go != null)
                    {
                        go.SetActive(active);
                    }
                }
            }
        }

        protected virtual void OnButtonClicked()
        {
        }
    }
}

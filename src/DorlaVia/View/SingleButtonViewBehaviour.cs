/*
 * A view with one button. While the view is shown, a click on the button raises OnClickEvent.
 */
using System;
using DorlaVia.View.Behaviour;
using UnityEngine.UI;

namespace DorlaVia.View
{
    public class SingleButtonViewBehaviour : ABaseViewBehaviour
    {
        public Button Button;

        public event Action OnClickEvent;

        protected internal override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);
            if (Button != null)
            {
                Button.onClick.AddListener(OnButtonClicked);
            }
        }

        protected internal override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnButtonClicked);
            }
        }

        private void OnButtonClicked()
        {
            if (OnClickEvent != null)
            {
                OnClickEvent();
            }
        }
    }
}

/*
 * A part of a window or screen that reacts to being shown and hidden. Its parent (the window,
 * screen or view it sits in) calls OnShowView when it is shown and OnHideView when it is hidden;
 * the two calls always come in pairs, so listeners added on show can be removed on hide. After its
 * own OnShowView a view shows the views nested in it, and before its OnHideView it hides them.
 */
namespace DorlaVia.View.Behaviour
{
    public abstract class ABaseViewBehaviour : BaseParentViewBehaviour
    {
        /// <summary>
        /// The parent that shows and hides this view; null until the parent is first shown.
        /// </summary>
        internal BaseParentViewBehaviour ParentView { get; set; }

        private bool _viewShown;

        /// <summary>
        /// Set by RemoveFromParent, so the view is not collected by its parent again.
        /// </summary>
        internal bool DetachedFromParent { get; private set; }

        protected internal virtual void OnShowView(BaseParentViewBehaviour parentView)
        {
        }

        protected internal virtual void OnHideView(BaseParentViewBehaviour parentView)
        {
        }

        /// <summary>
        /// Takes the view out of its parent's show and hide calls for good.
        /// </summary>
        public void RemoveFromParent()
        {
            DetachedFromParent = true;
            if (ParentView != null)
            {
                ParentView.RemoveChildView(this);
                ParentView = null;
            }
        }

        internal void ShowView(BaseParentViewBehaviour parentView)
        {
            if (_viewShown)
                return;
            _viewShown = true;
            OnShowView(parentView);
            ShowChildViews();
        }

        internal void HideView(BaseParentViewBehaviour parentView)
        {
            if (!_viewShown)
                return;
            HideChildViews();
            _viewShown = false;
            OnHideView(parentView);
        }
    }
}

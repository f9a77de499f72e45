/*
 * Something that shows and hides the view behaviours inside it: a window, a screen or a view that
 * holds further views. Its children are the view behaviours below it whose nearest parent it is;
 * they are looked up again on every show, so views created since the last show are included.
 * Showing passes OnShowView to each child (which passes it on to its own children), and hiding
 * passes OnHideView to the children that were shown, innermost first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorlaVia.View.Behaviour
{
    public abstract class BaseParentViewBehaviour : MonoBehaviour
    {
        private readonly List<ABaseViewBehaviour> _childViews = new List<ABaseViewBehaviour>();

        /// <summary>
        /// Shows every child view that is not shown yet, in hierarchy order.
        /// </summary>
        protected void ShowChildViews()
        {
            CollectChildViews();

            var children = new List<ABaseViewBehaviour>(_childViews);
            for (int i = 0; i < children.Count; i++)
            {
                var child = children[i];
                if (child != null && child.ParentView == this)
                {
                    child.ShowView(this);
                }
            }
        }

        /// <summary>
        /// Hides the shown child views in reverse order.
        /// </summary>
        protected void HideChildViews()
        {
            var children = new List<ABaseViewBehaviour>(_childViews);
            for (int i = children.Count - 1; i >= 0; i--)
            {
                var child = children[i];
                if (child != null && child.ParentView == this)
                {
                    child.HideView(this);
                }
            }
            _childViews.RemoveAll(child => child == null);
        }

        internal void RemoveChildView(ABaseViewBehaviour child)
        {
            _childViews.Remove(child);
        }

        private void CollectChildViews()
        {
            var views = GetComponentsInChildren<ABaseViewBehaviour>(true);
            for (int i = 0; i < views.Length; i++)
            {
                var view = views[i];
                if (view == this || view.DetachedFromParent || _childViews.Contains(view))
                    continue;

                if (FindParentView(view) == this)
                {
                    view.ParentView = this;
                    _childViews.Add(view);
                }
            }
        }

        /// <summary>
        /// The nearest parent of a view: a parent that is not itself a view on the same object
        /// (the window or screen it sits on), else the nearest parent on an ancestor object.
        /// </summary>
        private static BaseParentViewBehaviour FindParentView(ABaseViewBehaviour view)
        {
            var sameObject = view.GetComponents<BaseParentViewBehaviour>();
            for (int i = 0; i < sameObject.Length; i++)
            {
                if (sameObject[i] != view && !(sameObject[i] is ABaseViewBehaviour))
                    return sameObject[i];
            }

            var parent = view.transform.parent;
            while (parent != null)
            {
                var candidates = parent.GetComponents<BaseParentViewBehaviour>();
                if (candidates.Length > 0)
                {
                    for (int i = 0; i < candidates.Length; i++)
                    {
                        if (!(candidates[i] is ABaseViewBehaviour))
                            return candidates[i];
                    }
                    return candidates[0];
                }
                parent = parent.parent;
            }
            return null;
        }
    }
}

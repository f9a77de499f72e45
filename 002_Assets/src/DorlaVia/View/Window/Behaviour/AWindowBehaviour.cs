/*
 * A view that lives inside a window. It finds its window when it wakes, is shown and hidden with
 * it, and leaves the window's views when it is destroyed.
 */
using DorlaVia.View.Behaviour;

namespace DorlaVia.View.Window.Behaviour
{
    public abstract class AWindowBehaviour : ABaseViewBehaviour
    {
        /// <summary>
        /// The window this view belongs to; null when it is not placed inside a window.
        /// </summary>
        protected BaseWindowController ParentWindow { get; private set; }

        internal virtual void Awake()
        {
            ParentWindow = GetComponentInParent<BaseWindowController>();
        }

        protected virtual void OnDestroy()
        {
            RemoveFromParent();
        }
    }
}

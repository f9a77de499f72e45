/*
 * A view that lives inside a window: shown and hidden with it, and taken out of the window's views
 * when it is destroyed. Awake and OnDestroy are the hooks subclasses extend.
 */
using DorlaVia.View.Behaviour;

namespace DorlaVia.View.Window.Behaviour
{
    public abstract class AWindowBehaviour : ABaseViewBehaviour
    {
        internal virtual void Awake()
        {
        }

        protected virtual void OnDestroy()
        {
            RemoveFromParent();
        }
    }
}

/*
 * The view part that sits on a view's Animator object. A view that stops animating detaches it
 * from its parent with RemoveFromParent before destroying it.
 */
using UnityEngine;

namespace DorlaVia.View.Behaviour
{
    [RequireComponent(typeof(Animator))]
    public class ViewAnimatorBehaviour : ABaseViewBehaviour
    {
    }
}

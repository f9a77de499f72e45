/*
 * A node of the tree that game events travel along: the window manager's root, its main layer,
 * the windows opened on it and the windows opened from those. SendGameEvent hands an event to this
 * node's HandleGameEvent and, when asked to, up through its parents until one of them stops it.
 * The node is also a parent of the view behaviours placed inside it.
 */
using System.Collections.Generic;
using DorlaVia.View.Behaviour;

namespace DorlaVia.View.Window
{
    public class EventBehaviour : BaseParentViewBehaviour
    {
        private EventBehaviour _parentEventBehaviour;
        private List<EventBehaviour> _childEventBehaviours;

        /// <summary>
        /// The children in the order they were added; null until the first child is added.
        /// </summary>
        public List<EventBehaviour> ChildEventBehaviors
        {
            get { return _childEventBehaviours; }
        }

        /// <summary>
        /// Moves the child under this node, taking it from its previous parent first.
        /// </summary>
        public void AddChildBehaviour(EventBehaviour child)
        {
            if (child == null || child == this)
                return;

            child.RemoveFromParent();
            if (_childEventBehaviours == null)
                _childEventBehaviours = new List<EventBehaviour>();
            _childEventBehaviours.Add(child);
            child._parentEventBehaviour = this;
        }

        public void RemoveFromParent()
        {
            if (_parentEventBehaviour != null)
            {
                if (_parentEventBehaviour._childEventBehaviours != null)
                    _parentEventBehaviour._childEventBehaviours.Remove(this);
                _parentEventBehaviour = null;
            }
        }

        /// <summary>
        /// The most recently added child of type T, or null.
        /// </summary>
        public T GetLastChildBehaviourOfType<T>() where T : EventBehaviour
        {
            if (_childEventBehaviours == null)
                return null;

            for (int i = _childEventBehaviours.Count - 1; i >= 0; i--)
            {
                var child = _childEventBehaviours[i] as T;
                if (child != null)
                    return child;
            }
            return null;
        }

        /// <summary>
        /// Lets this node handle the event; with propagateToParents the event then travels up to
        /// each parent in turn until a handler sets stopPropagation.
        /// </summary>
        public void SendGameEvent(string eventID, bool propagateToParents = true, object param = null)
        {
            EventBehaviour node = this;
            while (node != null)
            {
                bool stopPropagation;
                node.HandleGameEvent(eventID, out stopPropagation, param);
                if (stopPropagation || !propagateToParents)
                    return;
                node = node._parentEventBehaviour;
            }
        }

        /// <summary>
        /// Handles a game event sent to this node. The base handles nothing and lets the event go
        /// on.
        /// </summary>
        public virtual void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            stopPropagation = false;
        }
    }
}

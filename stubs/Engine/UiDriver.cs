// Stand-in engine internals (not an engine API): the user's finger and keyboard for the example and
// tests. Click finds an active object by name or path ("Parent/Child"; when several match, the one
// drawn on top: the last in hierarchy order) and taps it: pointer down, up
// and click go to the first object, from it up through its parents, that handles each (a Button
// invokes onClick when interactable, a Toggle flips, the game's pointer handlers run). Type writes into
// an input field (onValueChanged, then onEndEdit; optionally onSubmit). Touch holds a finger down on an
// object, or lifts it, until told otherwise (the match's touch buttons).
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Stubs.Engine
{
    public static class UiDriver
    {
        /// <summary>True while a tap is being delivered (EventSystem.IsPointerOverGameObject).</summary>
        public static bool PointerOverUi { get; private set; }

        /// <summary>The active objects with this name or path, in hierarchy order.</summary>
        public static List<GameObject> FindAll(string nameOrPath)
        {
            return Hierarchy.FindAll(nameOrPath, false);
        }

        public static GameObject Find(string nameOrPath)
        {
            var all = FindAll(nameOrPath);
            return all.Count > 0 ? all[0] : null;
        }

        /// <summary>Taps the object; returns what happened, in words.</summary>
        public static string Click(string nameOrPath)
        {
            var candidates = FindAll(nameOrPath);
            if (candidates.Count == 0)
            {
                return "no active object '" + nameOrPath + "'";
            }
            GameObject target = null;
            candidates.Reverse();
            foreach (var go in candidates)
            {
                if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) != null
                    || ExecuteEvents.GetEventHandler<IPointerDownHandler>(go) != null
                    || ExecuteEvents.GetEventHandler<IPointerUpHandler>(go) != null)
                {
                    target = go;
                    break;
                }
            }
            if (target == null)
            {
                return "'" + nameOrPath + "' does not react to taps";
            }
            return Tap(target);
        }

        /// <summary>Taps this object (down, up, click, each to the first handler from it upwards).</summary>
        public static string Tap(GameObject target)
        {
            var handler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            var selectable = handler != null ? handler.GetComponent<Selectable>() : null;
            if (selectable != null && !selectable.IsInteractable())
            {
                return "'" + Hierarchy.PathOf(selectable.gameObject) + "' is not interactable";
            }
            var data = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                clickCount = 1,
                clickTime = Time.unscaledTime,
                eligibleForClick = true,
                pointerId = 0
            };
            data.pointerEnter = target;
            PointerOverUi = true;
            try
            {
                var downHandler = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
                data.pointerPress = downHandler ?? handler;
                data.rawPointerPress = target;
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
                var clicked = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
                if (clicked == null)
                {
                    return "tapped '" + Hierarchy.PathOf(target) + "'";
                }
                var what = new List<string>();
                foreach (var c in clicked.GetComponents<IPointerClickHandler>())
                {
                    what.Add(c.GetType().Name + (c is Toggle t ? (t.isOn ? " on" : " off") : ""));
                }
                return "clicked '" + Hierarchy.PathOf(clicked) + "' (" + string.Join(", ", what) + ")";
            }
            finally
            {
                PointerOverUi = false;
            }
        }

        /// <summary>Holds a finger on the object (pointer down) or lifts it (pointer up), to the first handler from
        /// it upwards; a held touch button stays down across frames until lifted.</summary>
        public static string Touch(string nameOrPath, bool down)
        {
            var target = Find(nameOrPath);
            if (target == null)
            {
                return "no active object '" + nameOrPath + "'";
            }
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerId = 0 };
            var handler = down
                ? ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler)
                : ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            return handler == null
                ? "'" + nameOrPath + "' does not react to touches"
                : (down ? "touching '" : "lifted from '") + Hierarchy.PathOf(handler) + "'";
        }

        /// <summary>Types text into the input field on the object (or below it; the topmost match): the text is set
        /// (onValueChanged), then editing ends (onEndEdit); with submit, onSubmit as on the return key.</summary>
        public static string Type(string nameOrPath, string text, bool submit = false)
        {
            var candidates = FindAll(nameOrPath);
            candidates.Reverse();
            foreach (var go in candidates)
            {
                var tmp = go.GetComponentInChildren<TMP_InputField>();
                if (tmp != null)
                {
                    if (!tmp.IsInteractable() || tmp.readOnly)
                    {
                        return "'" + Hierarchy.PathOf(tmp.gameObject) + "' is not interactable";
                    }
                    tmp.ActivateInputField();
                    tmp.text = text;
                    if (submit)
                    {
                        tmp.SubmitText();
                    }
                    else
                    {
                        tmp.DeactivateInputField();
                    }
                    return "typed into '" + Hierarchy.PathOf(tmp.gameObject) + "': \"" + tmp.text + "\"";
                }
                var input = go.GetComponentInChildren<InputField>();
                if (input != null)
                {
                    if (!input.IsInteractable() || input.readOnly)
                    {
                        return "'" + Hierarchy.PathOf(input.gameObject) + "' is not interactable";
                    }
                    input.ActivateInputField();
                    input.text = text;
                    if (submit)
                    {
                        input.onSubmit.Invoke(input.text);
                    }
                    input.DeactivateInputField();
                    return "typed into '" + Hierarchy.PathOf(input.gameObject) + "': \"" + input.text + "\"";
                }
            }
            return "no active input field '" + nameOrPath + "'";
        }

        /// <summary>Sets a slider on the object (or below it) to a value, as a drag would.</summary>
        public static string Slide(string nameOrPath, float value)
        {
            foreach (var go in FindAll(nameOrPath))
            {
                var slider = go.GetComponentInChildren<Slider>();
                if (slider != null)
                {
                    if (!slider.IsInteractable())
                    {
                        return "'" + Hierarchy.PathOf(slider.gameObject) + "' is not interactable";
                    }
                    slider.value = value;
                    return "slid '" + Hierarchy.PathOf(slider.gameObject) + "' to " + slider.value;
                }
            }
            return "no active slider '" + nameOrPath + "'";
        }
    }
}

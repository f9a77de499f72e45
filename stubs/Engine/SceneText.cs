// Stand-in engine internals (not an engine API): the text view of the scene that stands in for
// rendering — the active objects, roots and children indented, with their texts (Text and
// TextMeshPro), buttons (interactable or not), toggles (on / off), input fields and sliders; the full
// view also names images' sprites. A CanvasGroup at alpha 0 is marked [alpha 0].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Stubs.Engine
{
    public static class SceneText
    {
        /// <summary>The scene as text. compact leaves out objects with nothing to show in their subtree;
        /// root, when given, limits the view to that object (a root object of that name, else the first
        /// active object with that name or path).</summary>
        public static string Render(bool compact = true, string root = null)
        {
            var sb = new StringBuilder();
            IEnumerable<GameObject> roots;
            if (root != null)
            {
                // a root object of that name first (e.g. a screen), else the first match in hierarchy order
                GameObject start = null;
                foreach (var go in Registry.Roots.ToArray())
                {
                    if (!go._destroyed && go.activeInHierarchy && go.name == root)
                    {
                        start = go;
                        break;
                    }
                }
                if (start == null)
                {
                    var found = Hierarchy.FindAll(root, false);
                    if (found.Count == 0)
                    {
                        return "(no active object '" + root + "')\n";
                    }
                    start = found[0];
                }
                roots = new[] { start };
            }
            else
            {
                var list = new List<GameObject>();
                foreach (var go in Registry.Roots.ToArray())
                {
                    if (!go._destroyed && go.activeInHierarchy)
                    {
                        list.Add(go);
                    }
                }
                roots = list;
            }
            foreach (var go in roots)
            {
                Write(sb, go, 0, compact);
            }
            return sb.ToString();
        }

        private static bool Write(StringBuilder sb, GameObject go, int depth, bool compact)
        {
            var features = Describe(go, !compact);
            var childText = new StringBuilder();
            bool anyChild = false;
            foreach (var child in go._transform._children.ToArray())
            {
                if (!child._destroyed && child._gameObject._activeSelf)
                {
                    anyChild |= Write(childText, child._gameObject, depth + 1, compact);
                }
            }
            if (compact && (features.Length == 0 || features == "[alpha 0]") && !anyChild)
            {
                return false;
            }
            sb.Append(' ', depth * 2).Append(go.name);
            if (features.Length > 0)
            {
                sb.Append("  ").Append(features);
            }
            sb.Append('\n');
            sb.Append(childText);
            return true;
        }

        /// <summary>What one object shows: its texts, button, toggle, input field, slider (and, when asked,
        /// its image's sprite).</summary>
        public static string Describe(GameObject go, bool images = false)
        {
            var parts = new List<string>();
            foreach (var c in go._components)
            {
                if (c._destroyed || (c is Behaviour b && !b.enabled))
                {
                    continue;
                }
                switch (c)
                {
                    case Text t:
                        if (!string.IsNullOrEmpty(t.text))
                        {
                            parts.Add(Quote(t.text));
                        }
                        break;
                    case TMP_Text tmp:
                        var parsed = tmp.GetParsedText();
                        if (!string.IsNullOrEmpty(parsed))
                        {
                            parts.Add(Quote(parsed));
                        }
                        break;
                    case Button button:
                        parts.Add(button.IsInteractable() ? "[button]" : "[button, not interactable]");
                        break;
                    case Toggle toggle:
                        parts.Add("[toggle " + (toggle.isOn ? "on" : "off") + (toggle.IsInteractable() ? "" : ", not interactable") + "]");
                        break;
                    case TMP_InputField tin:
                        parts.Add("[input " + Quote(tin.text) + (tin.IsInteractable() ? "" : ", not interactable") + "]");
                        break;
                    case InputField input:
                        parts.Add("[input " + Quote(input.text) + (input.IsInteractable() ? "" : ", not interactable") + "]");
                        break;
                    case Slider slider:
                        parts.Add("[slider " + slider.value.ToString("0.###", CultureInfo.InvariantCulture) + "]");
                        break;
                    case Dropdown dropdown:
                        parts.Add("[dropdown " + dropdown.value + "]");
                        break;
                    case CanvasGroup group:
                        if (group.alpha <= 0f)
                        {
                            parts.Add("[alpha 0]");
                        }
                        break;
                    case Image image:
                        if (images && image.sprite != null)
                        {
                            parts.Add("[image " + image.sprite.name + "]");
                        }
                        break;
                }
            }
            return string.Join(" ", parts);
        }

        private static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
        }
    }
}

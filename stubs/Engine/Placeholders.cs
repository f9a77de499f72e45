// Stand-in engine internals (not an engine API): with no scenes and no art, a newly made component's
// null serialized engine-object fields get blank stand-ins, named after the field, before its Awake:
// a component type gets a new child object carrying that component (filled the same way, up to
// MaxDepth levels), a GameObject or Transform a blank child, art (Sprite, AudioClip, Material,
// Texture, ...) a blank asset, a ScriptableObject the Resources asset named after its type when one
// ships, else a blank instance. Plain serializable objects inside the component are filled too.
// The engine's own components are filled only in fields marked [Placeholder].
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs.Engine
{
    /// <summary>Marks a field of a stand-in engine component that gets a placeholder like a game field.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class PlaceholderAttribute : Attribute
    {
        internal PlaceholderAttribute(string name)
        {
            Name = name;
        }

        /// <summary>The placeholder object's name (the engine field names are not the inspector's).</summary>
        internal string Name { get; }
    }

    /// <summary>Marks stand-in asset types (art) that load as blank assets when no file ships.</summary>
    internal interface IBlankAsset
    {
    }

    public static class Placeholders
    {
        /// <summary>How deep placeholder components are themselves filled (default 3).</summary>
        public static int MaxDepth = 3;

        /// <summary>When false, no placeholders are made (fields stay null as in an empty scene).</summary>
        public static bool Enabled = true;

        /// <summary>Asked first for each placeholder (owner, field type, field name): a non-null answer is
        /// used instead of a blank (e.g. to link a field to an object the example made).</summary>
        public static Func<Component, Type, string, Object> Override;

        private static readonly Assembly _engineAssembly = typeof(Object).Assembly;
        private static readonly List<Type> _filling = new List<Type>();

        /// <summary>For abstract engine types: the concrete stand-in a placeholder uses.</summary>
        private static readonly Dictionary<Type, Type> _concrete = new Dictionary<Type, Type>
        {
            { typeof(UnityEngine.UI.Graphic), typeof(UnityEngine.UI.Image) },
            { typeof(UnityEngine.UI.MaskableGraphic), typeof(UnityEngine.UI.Image) },
            { typeof(TMPro.TMP_Text), typeof(TMPro.TextMeshProUGUI) },
            { typeof(UnityEngine.UI.LayoutGroup), typeof(UnityEngine.UI.VerticalLayoutGroup) },
            { typeof(UnityEngine.UI.HorizontalOrVerticalLayoutGroup), typeof(UnityEngine.UI.VerticalLayoutGroup) },
            { typeof(UnityEngine.UI.BaseMeshEffect), typeof(UnityEngine.UI.Shadow) },
            { typeof(Collider2D), typeof(BoxCollider2D) },
            { typeof(Renderer), typeof(SpriteRenderer) },
            { typeof(UnityEngine.EventSystems.UIBehaviour), typeof(UnityEngine.UI.Image) },
            { typeof(UnityEngine.EventSystems.BaseRaycaster), typeof(UnityEngine.UI.GraphicRaycaster) }
        };

        internal static void Reset()
        {
            MaxDepth = 3;
            Enabled = true;
            Override = null;
        }

        internal static void Fill(Component c, int depth, ISet<string> skip = null)
        {
            if (!Enabled || depth > MaxDepth)
            {
                return;
            }
            _filling.Add(c.GetType());
            try
            {
                FillObject(c, c, depth, skip, 0);
            }
            finally
            {
                _filling.RemoveAt(_filling.Count - 1);
            }
        }

        private static void FillObject(Component owner, object target, int depth, ISet<string> skip, int nesting)
        {
            if (nesting > 4)
            {
                return;
            }
            foreach (var f in FieldSerializer.Fields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == _engineAssembly && !f.IsDefined(typeof(PlaceholderAttribute), false))
                {
                    continue;
                }
                if (nesting == 0 && skip != null && skip.Contains(f.Name))
                {
                    continue;
                }
                var t = f.FieldType;
                var value = f.GetValue(target);
                if (typeof(Object).IsAssignableFrom(t))
                {
                    if (!Object.IsAlive(value as Object))
                    {
                        var named = (PlaceholderAttribute)Attribute.GetCustomAttribute(f, typeof(PlaceholderAttribute));
                        var made = Make(owner, t, named != null ? named.Name : f.Name, depth);
                        if (made != null)
                        {
                            f.SetValue(target, made);
                        }
                    }
                }
                else if (value != null && FieldSerializer.IsPlainClass(t))
                {
                    FillObject(owner, value, depth, null, nesting + 1);
                }
            }
        }

        /// <summary>A blank stand-in of type t for a field, or null when none can be made.</summary>
        internal static Object Make(Component owner, Type t, string fieldName, int depth)
        {
            var given = Override?.Invoke(owner, t, fieldName);
            if (given != null && t.IsInstanceOfType(given))
            {
                return given;
            }
            if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
            {
                return null;
            }
            if (t == typeof(GameObject))
            {
                return BlankChild(owner, fieldName);
            }
            if (t == typeof(Transform))
            {
                return BlankChild(owner, fieldName)._transform;
            }
            if (t == typeof(RectTransform))
            {
                return Lifecycle.UseRectTransform(BlankChild(owner, fieldName));
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                if (t.IsAbstract)
                {
                    return null;
                }
                return ResourceStore.LoadAssetByTypeName(t) ?? Lifecycle.CreateScriptableObject(t, null);
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (_concrete.TryGetValue(t, out var concrete))
                {
                    t = concrete;
                }
                if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || depth + 1 > MaxDepth)
                {
                    return null;
                }
                foreach (var filling in _filling)
                {
                    // a component whose fields name its own type (or a base of it) would nest copies of itself
                    if (t.IsAssignableFrom(filling) || filling.IsAssignableFrom(t))
                    {
                        return null;
                    }
                }
                var child = BlankChild(owner, fieldName);
                return Lifecycle.AddComponent(child, t, depth + 1);
            }
            if (typeof(IBlankAsset).IsAssignableFrom(t) && !t.IsAbstract)
            {
                return ResourceStore.Blank(t, fieldName);
            }
            return null;
        }

        private static GameObject BlankChild(Component owner, string name)
        {
            var parent = owner._gameObject;
            var child = new GameObject(name, true);
            child._isTemplate = false;
            if (parent._transform is RectTransform)
            {
                Lifecycle.UseRectTransform(child);
            }
            child._transform._parent = parent._transform;
            parent._transform._children.Add(child._transform);
            child._lastActive = child.activeInHierarchy;
            return child;
        }
    }
}

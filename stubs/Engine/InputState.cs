// Stand-in engine internals (not an engine API): the input the example or a test sets (axes, buttons,
// keys, mouse, touches) and UnityEngine.Input reads. "Down"/"up" are the changes between the end of
// the previous frame and this frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs.Engine
{
    public static class InputState
    {
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _held = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _heldLastFrame = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _heldAtFrameStart = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _pressedBetween = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _releasedBetween = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _downThisFrame = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _upThisFrame = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static Vector3 MousePosition;
        public static Vector2 MouseScrollDelta;
        public static Vector3 Acceleration;
        public static string InputString = "";
        public static Touch[] Touches = new Touch[0];

        /// <summary>Sets an axis (e.g. "Horizontal") to a value in [-1, 1]; it stays until changed.</summary>
        public static void SetAxis(string name, float value)
        {
            _axes[name] = Mathf.Clamp(value, -1f, 1f);
        }

        /// <summary>Holds or releases a virtual button (e.g. "Fire1", "Jump").</summary>
        public static void SetButton(string name, bool held)
        {
            SetHeld("button:" + name, held);
        }

        public static void SetKey(KeyCode key, bool held)
        {
            SetHeld(KeyId(key), held);
        }

        public static void SetMouseButton(int button, bool held)
        {
            SetHeld(KeyId(KeyCode.Mouse0 + button), held);
        }

        /// <summary>Presses a button for exactly one frame: down now, released at the end of the next frame.</summary>
        public static void TapButton(string name)
        {
            SetButton(name, true);
            _releaseAfterFrame.Add("button:" + name);
        }

        public static void TapKey(KeyCode key)
        {
            SetKey(key, true);
            _releaseAfterFrame.Add(KeyId(key));
        }

        private static readonly HashSet<string> _releaseAfterFrame = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static void Clear()
        {
            _axes.Clear();
            _held.Clear();
            _heldLastFrame.Clear();
            _heldAtFrameStart.Clear();
            _pressedBetween.Clear();
            _releasedBetween.Clear();
            _downThisFrame.Clear();
            _upThisFrame.Clear();
            _releaseAfterFrame.Clear();
            MousePosition = Vector3.zero;
            MouseScrollDelta = Vector2.zero;
            Acceleration = Vector3.zero;
            InputString = "";
            Touches = new Touch[0];
        }

        private static void SetHeld(string id, bool held)
        {
            if (held)
            {
                if (_held.Add(id))
                {
                    _pressedBetween.Add(id);
                }
            }
            else if (_held.Remove(id))
            {
                _releasedBetween.Add(id);
            }
        }

        internal static string KeyId(KeyCode key)
        {
            return "key:" + key;
        }

        internal static string KeyId(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "space": return KeyId(KeyCode.Space);
                case "escape": return KeyId(KeyCode.Escape);
                case "return":
                case "enter": return KeyId(KeyCode.Return);
                case "up": return KeyId(KeyCode.UpArrow);
                case "down": return KeyId(KeyCode.DownArrow);
                case "left": return KeyId(KeyCode.LeftArrow);
                case "right": return KeyId(KeyCode.RightArrow);
            }
            if (Enum.TryParse(name, true, out KeyCode key))
            {
                return KeyId(key);
            }
            return "key:" + name;
        }

        internal static float GetAxis(string name)
        {
            return _axes.TryGetValue(name, out var v) ? v : 0f;
        }

        internal static bool IsHeld(string id)
        {
            return _held.Contains(id);
        }

        internal static bool IsDown(string id)
        {
            return _downThisFrame.Contains(id);
        }

        internal static bool IsUp(string id)
        {
            return _upThisFrame.Contains(id);
        }

        internal static bool AnyHeld
        {
            get { return _held.Count > 0; }
        }

        internal static bool AnyDown
        {
            get { return _downThisFrame.Count > 0; }
        }

        /// <summary>At the start of a frame: what went down or up since the last frame.</summary>
        internal static void BeginFrame()
        {
            _downThisFrame.Clear();
            _upThisFrame.Clear();
            foreach (var id in _pressedBetween)
            {
                _downThisFrame.Add(id);
            }
            foreach (var id in _releasedBetween)
            {
                _upThisFrame.Add(id);
            }
            _pressedBetween.Clear();
            _releasedBetween.Clear();
        }

        internal static void EndFrame()
        {
            MouseScrollDelta = Vector2.zero;
            InputString = "";
            if (_releaseAfterFrame.Count > 0)
            {
                foreach (var id in _releaseAfterFrame)
                {
                    SetHeld(id, false);
                }
                _releaseAfterFrame.Clear();
            }
        }
    }
}

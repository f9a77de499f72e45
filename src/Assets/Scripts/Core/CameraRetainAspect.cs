/*
 * Keeps the world width seen at the target aspect ratio on narrower screens by enlarging an
 * orthographic camera's size. Wider screens keep the base size and show more width. Awake computes
 * the target ratio and applies it once.
 */
using System;
using System.Reflection;
using DorlaVia.EditorUtils.EditorAtributes;
using UnityEngine;

namespace Assets.Scripts.Core {
    [RequireComponent(typeof(Camera))]
    public class CameraRetainAspect : MonoBehaviour {
        public int TargetWidth = 1280;
        public int TargetHeight = 720;
        [DisableInInspector] public float TargetAspect;

        public float BaseOrthographicSize = 3.6f;

        private void Awake() {
            TargetAspect = ((float) TargetWidth) / TargetHeight;

            ResetAspect();
        }

        [ShowAsButton]
        public void ResetAspect() {
            float gameViewAspect = ((float) Screen.width) / Screen.height;

            // get the current camera
            var mycamera = GetComponent<Camera>();

            // At 4:3 (1.333) against 16:9 (1.778), the size becomes 3.6 * 1.778 / 1.333 = 4.8,
            // which keeps the visible width at 12.8 units.
            if (gameViewAspect > TargetAspect) {
                // pillar box
                mycamera.orthographicSize = BaseOrthographicSize;
            }
            else {
                // letter box
                mycamera.orthographicSize = BaseOrthographicSize * TargetAspect / gameViewAspect;
            }
        }

        public static Vector2 GetMainGameViewSize() {
            // Reflects into the editor's game view, so it only resolves where the UnityEditor
            // assembly is loaded.
            Type T = Type.GetType("UnityEditor.GameView,UnityEditor");
            MethodInfo GetSizeOfMainGameView =
                T.GetMethod("GetSizeOfMainGameView", BindingFlags.NonPublic | BindingFlags.Static);
            var Res = GetSizeOfMainGameView.Invoke(null, null);
            return (Vector2) Res;
        }
    }
}

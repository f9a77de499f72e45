/*
 * Scales a sprite shadow by how far its target is above it, and keeps the shadow under the target
 * horizontally. Awake precomputes the scale ranges and the inverse of the height range; Update
 * uses them every frame. Because the deltas are computed only in Awake, later Inspector edits to
 * heights or limits take effect only on the next Awake. With ExecuteInEditMode this also runs in
 * the editor.
 */
using UnityEngine;
using DorlaVia.Utils;
using DorlaVia.ExtensionMethods;

namespace Assets.Scripts.Graphic
{
    /// <summary>
    /// Shtadow of any object using 2d sprite
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    [ExecuteInEditMode]
    public class ObjectShadow : MonoBehaviour {
        /// <summary> this is the target to follow </summary>
        public Transform Target;

        public bool Follow = true;
        
        public float MinHeight;

        public float MaxHeight;

        /// <summary>
        /// Component x is the scale at MaxHeight and above; component y is the scale at MinHeight
        /// and below. The same holds for ScaleYLimits.
        /// </summary>
        public Vector2 ScaleXLimits = new Vector2(0.5f, 1f);

        public Vector2 ScaleYLimits = new Vector2(0.5f, 1f);
        
        
        private Transform _transform;

        

        private float _scaleXDelta;
        private float _scaleYDelta;

        /// <summary>
        /// Cached reciprocal of MaxHeight minus MinHeight, so Update multiplies instead of
        /// dividing.
        /// </summary>
        private float _oneOverHeightDelta;

        private void Awake()
        {
            _transform = transform;
            RecalculateDeltas();
        }

        private void Update ()
        {
            if (Follow && Target != null)
            {
                var targetY = Target.position.y;

                var delta = targetY - _transform.position.y;
                // Example: Min 0, Max 2, target 1 above the shadow: t = 1 - 1 * 0.5 = 0.5, so both
                // axes scale to 0.5 + 0.5 * 0.5 = 0.75 with the default limits.
                var t = 1f - (delta - MinHeight) * _oneOverHeightDelta;
                t = MathHelper.Saturate(t);
                
                // The z scale is set to 0 here.
                _transform.localScale = new Vector3
                {
                    x = ScaleXLimits.x + _scaleXDelta * t,
                    y = ScaleYLimits.x + _scaleYDelta * t
                };
                
                // Only the horizontal position follows the target; the shadow's own y stays fixed,
                // which is what makes delta a height.
                _transform.position = _transform.position.WithX(Target.position.x);
            }
        }

        private void RecalculateDeltas()
        {
            _scaleXDelta = ScaleXLimits.y - ScaleXLimits.x;
            _scaleYDelta = ScaleYLimits.y - ScaleYLimits.x;

            var heightDelta = MaxHeight - MinHeight;
            
            //avoid div 0
            if (heightDelta == 0)
                _oneOverHeightDelta = 1e-06f;
            else
            {
                _oneOverHeightDelta = 1f / (MaxHeight - MinHeight); 
            }
        }
    }
}

/*
 * Copies of vectors with one coordinate replaced, so a position or scale can be changed on one axis
 * in a single expression (transform.position = transform.position.WithY(0)).
 */
using UnityEngine;

namespace DorlaVia.ExtensionMethods
{
    public static class VectorExtensions
    {
        public static Vector2 WithX(this Vector2 vector, float x)
        {
            return new Vector2(x, vector.y);
        }

        public static Vector2 WithY(this Vector2 vector, float y)
        {
            return new Vector2(vector.x, y);
        }

        /// <summary>
        /// A 2D vector gains the given depth and becomes a 3D one.
        /// </summary>
        public static Vector3 WithZ(this Vector2 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }

        public static Vector3 WithX(this Vector3 vector, float x)
        {
            return new Vector3(x, vector.y, vector.z);
        }

        public static Vector3 WithY(this Vector3 vector, float y)
        {
            return new Vector3(vector.x, y, vector.z);
        }

        public static Vector3 WithZ(this Vector3 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }

        /// <summary>
        /// The part of the vector along the given direction.
        /// </summary>
        public static Vector2 ProjectOn(this Vector2 vector, Vector2 onNormal)
        {
            float sqrMagnitude = Vector2.Dot(onNormal, onNormal);
            return sqrMagnitude < Mathf.Epsilon ? Vector2.zero : onNormal * (Vector2.Dot(vector, onNormal) / sqrMagnitude);
        }
    }
}

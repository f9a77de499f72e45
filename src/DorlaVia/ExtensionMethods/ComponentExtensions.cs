/*
 * Small helpers on engine types: getting a component or adding it when it is missing.
 */
using UnityEngine;

namespace DorlaVia.ExtensionMethods
{
    public static class ComponentExtensions
    {
        /// <summary>
        /// Returns the component of type T on the same GameObject, adding one first when there is
        /// none.
        /// </summary>
        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            T result = component.GetComponent<T>();
            if (result == null)
            {
                result = component.gameObject.AddComponent<T>();
            }
            return result;
        }
    }
}

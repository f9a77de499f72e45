// Stand-in for UnityEngine.Resources: loads the project's own assets through
// Stubs.Engine.ResourceStore (see its header for the file forms).
using System;
using System.Collections.Generic;
using Stubs.Engine;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return ResourceStore.Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return ResourceStore.Load(path, systemTypeInstance);
        }

        public static T Load<T>(string path) where T : Object
        {
            return ResourceStore.Load(path, typeof(T)) as T;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        /// <summary>Loads at once; the request reports done on the next frame.</summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            request._asset = ResourceStore.Load(path, type);
            FrameQueue.Post(request.Finish);
            return request;
        }

        public static Object[] LoadAll(string path)
        {
            return ResourceStore.LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return ResourceStore.LoadAll(path, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var all = ResourceStore.LoadAll(path, typeof(T));
            var result = new List<T>();
            foreach (var o in all)
            {
                if (o is T t)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Registry.FindObjectsOfType<T>(true);
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Registry.FindObjectsOfType(type, true);
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            FrameQueue.Post(op.Finish);
            return op;
        }
    }
}

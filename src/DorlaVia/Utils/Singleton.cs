/*
 * Base class for components of which the game keeps exactly one. Instance finds the component in
 * the scene or, when there is none, creates an object carrying it; either way the object is kept
 * across scene loads. Once the application has begun quitting, Instance returns null instead of
 * creating a new object while the scene is torn down.
 */
using UnityEngine;

namespace DorlaVia.Utils
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static bool _applicationIsQuitting;
        private static readonly object _lock = new object();

        protected Singleton()
        {
        }

        /// <summary>
        /// Found with FindObjectOfType on first use, so a subclass placed in the scene also serves
        /// Singleton of its base type. Returns null after the application started quitting.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_applicationIsQuitting)
                {
                    Debug.LogWarningFormat("[Singleton] Instance '{0}' already destroyed on application quit. Won't create again - returning null.", typeof(T).Name);
                    return null;
                }

                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (T)FindObjectOfType(typeof(T));
                        if (FindObjectsOfType(typeof(T)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong" +
                                           " - there should never be more than 1 singleton!" +
                                           " Reopenning the scene might fix it.");
                            return _instance;
                        }

                        if (_instance == null)
                        {
                            GameObject singleton = new GameObject();
                            _instance = singleton.AddComponent<T>();
                            singleton.name = "(singleton) " + typeof(T).Name;

                            DontDestroyOnLoad(_instance.gameObject);
                        }
                        else
                        {
                            if (!_instance.gameObject.name.Contains("(singleton)")) _instance.gameObject.name = string.Concat("(singleton)", " ", _instance.gameObject.name);
                            DontDestroyOnLoad(_instance.gameObject);
                        }
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Registers this object as the instance (or keeps the one already registered). A component
        /// that wakes up is alive, so an earlier quit no longer blocks the getter.
        /// </summary>
        protected virtual void Awake()
        {
            _applicationIsQuitting = false;
            _instance = Instance;
        }

        protected virtual void OnApplicationQuit()
        {
            _applicationIsQuitting = true;
        }
    }
}

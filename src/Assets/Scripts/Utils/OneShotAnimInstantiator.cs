/*
 * Plays a one-shot effect (for example coins flying after a purchase): each call creates a copy of
 * the animation prefab under the given parent and destroys it once its animation has played.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class OneShotAnimInstantiator : MonoBehaviour
    {
        public GameObject AnimPrefab;

        /// <summary>
        /// Where the copies are created; this object when left empty.
        /// </summary>
        public Transform Parent;

        /// <summary>
        /// Used when the prefab has no Animation to take the length from.
        /// </summary>
        public float DefaultLength = 1f;

        public GameObject CreateOneShotAnim()
        {
            if (AnimPrefab == null)
            {
                Debug.LogWarning("[OneShotAnimInstantiator] No animation prefab set");
                return null;
            }

            GameObject instance = Instantiate(AnimPrefab, Parent != null ? Parent : transform, false);
            instance.SetActive(true);
            Destroy(instance, GetAnimationLength());
            return instance;
        }

        /// <summary>
        /// Seconds one play of the effect takes: the prefab's animation clip length, else
        /// DefaultLength.
        /// </summary>
        public float GetAnimationLength()
        {
            if (AnimPrefab != null)
            {
                Animation animation = AnimPrefab.GetComponent<Animation>();
                if (animation != null && animation.clip != null)
                {
                    return animation.clip.length;
                }
            }
            return DefaultLength;
        }
    }
}

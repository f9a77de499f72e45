/*
 * Spawns a series of firework prefabs at random points on screen through a coroutine.
 * CreateFireworks may first raise the count, then starts the coroutine, which waits a fixed delay
 * between spawns in slow mode and one frame otherwise.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Objects
{
    /// <summary>
    /// Monobehaviour used for instantiating fireworks.
    /// </summary>
    public class FireworksInstantiator : MonoBehaviour
    {
        public GameObject FwPrefab;
        public int NumOfFireworks = 10;
        public int AddedFireworks = 3;
        public float GapBetweenExplosions = 0.15f;

        /// <summary>
        /// Creates the fireworks.
        /// </summary>
        public void CreateFireworks(bool slowExplosions)
        {
            if (slowExplosions)
            {
                // Changes the field itself: with the defaults, 10 + 3 gives 13 spawns now, and the
                // next slow call starts counting from 13.
                NumOfFireworks += AddedFireworks;
            }
            StartCoroutine(StartExplosions(slowExplosions));
        }

        /// <summary>
        /// Starts explosions of fireworks.
        /// </summary>
        private IEnumerator StartExplosions(bool slowExplosions)
        {
            for (int i = 0; i < NumOfFireworks; i++)
            {
                // Random.value lies in 0..1 on both axes, so the point falls inside the main
                // camera's viewport; a z of 0 means zero distance from the camera.
                var pos = new Vector3(Random.value, Random.value, 0);
                pos = Camera.main.ViewportToWorldPoint(pos);
                Instantiate(FwPrefab, pos, Quaternion.identity);

                if (slowExplosions)
                {
                    yield return new WaitForSeconds(GapBetweenExplosions);
                }
                else
                {
                    // Any non-null yield waits one frame, so fast mode spawns one firework per
                    // frame.
                    yield return true;
                }
            }
        }
    }
}

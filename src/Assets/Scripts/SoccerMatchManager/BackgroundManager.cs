/*
 * Spawns one background prefab as a child of this object, replacing the previous one. InitBG picks
 * the prefab by index: -1 chooses at random, loop wraps larger indexes, and otherwise the index is
 * clamped into range.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Assets.Scripts.SoccerMatchManager
{
    public class BackgroundManager : MonoBehaviour
    {
        public GameObject[] prefabsBackground;

        public GameObject ActiveBG;

        public void InitBG(int index = -1, bool loop = false)
        {
            // With no prefabs it returns early, leaving any current background in place.
            if (prefabsBackground == null || prefabsBackground.Length == 0)
                return;

            if(null != ActiveBG)
            {
                Destroy(ActiveBG);
                ActiveBG = null;
            }

            // Example with 3 prefabs: index 4 with loop gives 1, and without loop it clamps to 2.
            // Random.Range excludes its upper bound, so a random pick is 0 to 2.
            if(-1 == index)
                index = Random.Range(0, prefabsBackground.Length);
            else if(loop)
                index = index % prefabsBackground.Length;
            else
                index = Mathf.Clamp(index, 0, prefabsBackground.Length - 1);

            ActiveBG = Instantiate(prefabsBackground[index], transform);
            // Puts the new background ahead of the existing children in sibling order.
            ActiveBG.transform.SetAsFirstSibling();
        }
    }
}

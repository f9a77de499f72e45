/*
 * Shows the first starsVisible objects in Stars and hides the rest; for example, 2 with five stars
 * shows two. Zero or less hides them all, and Stars.Length or more shows them all.
 */
using UnityEngine;

namespace Assets.Scripts.Graphic.Player
{
    public class StarsController : MonoBehaviour
    {
        public GameObject[] Stars;

        public void SetVisibleStars(int starsVisible)
        {
            for (int i = 0; i < Stars.Length; i++)
            {
                Stars[i].SetActive(i < starsVisible);
            }
        }
    }
}

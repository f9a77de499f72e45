using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
	public class BackgroundManager : MonoBehaviour
	{
		public GameObject[] prefabsBackground;

		public GameObject ActiveBG;

		/// <summary>
		/// An index of -1 picks a random prefab. With loop set, the index wraps; otherwise it is
		/// clamped. With 3 prefabs, index 4 gives 1 when looping and 2 when clamped.
		/// </summary>
		public void InitBG(int index = -1, bool loop = false)
		{
			if (prefabsBackground == null || prefabsBackground.Length == 0)
			{
				return;
			}
			if (ActiveBG != null)
			{
				// The old background is destroyed first, so only one is ever attached.
				Object.Destroy(ActiveBG);
				ActiveBG = null;
			}
			if (index == -1)
			{
				index = Random.Range(0, prefabsBackground.Length);
			}
			else if (loop)
			{
				index %= prefabsBackground.Length;
			}
			else
			{
				index = Mathf.Clamp(index, 0, prefabsBackground.Length - 1);
			}
			ActiveBG = Object.Instantiate(prefabsBackground[index], base.transform);
			// Made the first sibling so it renders behind the other children.
			ActiveBG.transform.SetAsFirstSibling();
		}
	}
}

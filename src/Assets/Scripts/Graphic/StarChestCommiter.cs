/*
 * Forwards a commit call to the assigned star chest timer, if one is set, and can deactivate its
 * own object.
 */
using Assets.Scripts.Timers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
	public class StarChestCommiter : MonoBehaviour {
		public ChestStarTimer StarChestScript;

		public void Start()
		{
		}
		private void Update () {
		}
		
		public void OnValueCommit() {
			if (StarChestScript != null)
			{
				StarChestScript.CommitValue();
			}
		}

		public void DeactivateSelf()
		{
			gameObject.SetActive(false);
		}
	}
}

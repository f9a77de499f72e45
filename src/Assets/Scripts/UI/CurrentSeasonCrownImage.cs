using Assets.Scripts.Playfab.Seasons;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class CurrentSeasonCrownImage : MonoBehaviour
	{
		[SerializeField]
		private Image _crown;

		public void OnEnable()
		{
			if (_crown != null)
			{
				SeasonRewardsPlayfab instance = SeasonRewardsPlayfab.Instance;
				// The sprite follows the current season tier at enable time only; tier changes
				// while enabled are not shown.
				_crown.sprite = instance.GetCrownsIcon((int)instance.SeasonDataValue.Tier);
			}
		}
	}
}

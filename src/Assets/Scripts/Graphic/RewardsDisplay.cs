/*
 * Spawns one currency display per reward under a container, one at a time, with a real-time pause
 * between them. Paying is separate: ShowRewards is a coroutine that keeps the created displays in
 * _rewardsList for DeleteRewards to destroy, while ApplyRewards only adds the rewards to the
 * player's balance.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
	public class RewardsDisplay : MonoBehaviour
	{

		public GameObject RewardDisplayPrefab;
		public RectTransform RewardContainerTransform;
		public float DelayBetweenRewards = .7f;
		public List<CurrencyDisplay> _rewardsList;

		void Start ()
		{
			
		}
		
		void Update ()
		{
			
		}

		public void DeleteRewards()
		{
			if (_rewardsList == null)
				return;
			for (int i = 0; i < _rewardsList.Count; i++)
			{
				Destroy(_rewardsList[i].gameObject);
			}
			// Nulling the list makes a second DeleteRewards call return at once.
			_rewardsList = null;
		}

		public void ApplyRewards(List<CurrencyAmount> rewards)
		{
			for (int i = 0; i < rewards.Count; i++)
			{
				CurrencyAmount reward = rewards[i];
				Currency.Instance.AddCurrency(reward);
			}
		}

		/// <summary>
		/// Real-time waits keep the pacing even when the game's time scale is zero. Three rewards
		/// take two pauses between spawns plus one after the last.
		/// </summary>
		public IEnumerator ShowRewards(List<CurrencyAmount> rewards)
		{

			if (RewardDisplayPrefab == null)
			{
				Debug.LogError("[RewardsDisplay] RewardDisplayPrefab is null");
				yield break;
			}

			_rewardsList = new List<CurrencyDisplay>();
			int addedRewardIndex = 0;
			while (_rewardsList.Count < rewards.Count)
			{
				if (addedRewardIndex > 0)
				{
					yield return new WaitForSecondsRealtime(DelayBetweenRewards);
				}
				
				var rewardDisplayObj = Instantiate(RewardDisplayPrefab);
				var currencyDisplay = rewardDisplayObj.GetComponent<CurrencyDisplay>();
				if (currencyDisplay != null)
				{
					_rewardsList.Add(currencyDisplay);
				}
				else
				{
					Debug.LogError("[RewardsDisplay] RewardDisplayPrefab does not contain currencyDisplay");
				}

				var rectTransform = rewardDisplayObj.transform as RectTransform;
				if (rectTransform != null)
				{
					rectTransform.SetParent(RewardContainerTransform, false);
				}
				_rewardsList[_rewardsList.Count - 1].SetCurrency(rewards[addedRewardIndex]);
				addedRewardIndex++;
			}
			
			yield return new WaitForSecondsRealtime(DelayBetweenRewards);
		}
	}
}

using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Seasons;
using Assets.Scripts.Playfab.Seasons.DataModels;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Leaderboard
{
	public class SeasonLeaderboardEntryDisplay : LeaderboardEntryDisplay
	{
		[Header("Season Rewards")]

		public GameObject	NoRewardGO;
		public Image		ChestReward;
		public GameObject	RewardsParentGO;
		[Space(5)]
		public GameObject		CoinReward;
		public TextMeshProUGUI	CoinAmount;
		[Space(5)]
		public GameObject		DiamondReward;
		public TextMeshProUGUI	DiamondAmount;
		[Space(5)]
		public GameObject		CupsReward;
		public TextMeshProUGUI	CupsAmount;

		protected RewardsStruct	RewardsAsStruct;
		
		public override void	Initialize(int position, string playerName, int? statValue, string playfabID, string country, Color? backgroundColor = null, Sprite positionBg = null, int overridePosition = 0, List<PlayFab.ClientModels.TagModel> PlayerTags = null)
		{
			base.Initialize(position, playerName, statValue, playfabID, country, backgroundColor, positionBg, overridePosition, PlayerTags);
			
			TierDefinition					tier = SeasonRewardsPlayfab.Instance.CurrentTier;

			// The icon follows SeasonDataValue.Tier, so it is the same for every row.
			SetIcon(SeasonRewardsPlayfab.Instance.GetCrownsIcon((int)SeasonRewardsPlayfab.Instance.SeasonDataValue.Tier));

			// Leaderboard positions are 1-based while tier rewards are indexed from 0, so position
			// 1 reads index 0. Every row reads rewards from the same CurrentTier.
			List<RewardDefinition>	rewards = tier.GetRewardByPosition(position - 1);
			RewardsAsStruct = GetRewardsAsStruct(rewards);
			
			SetRewardsDisplay(RewardsAsStruct);
		}

		/// <summary>
		/// Null or empty input yields a struct with every field null, which shows as no reward.
		/// Names other than the four handled are ignored, and a repeated name keeps the last value.
		/// </summary>
		protected RewardsStruct GetRewardsAsStruct(List<RewardDefinition> rewards)
		{
			RewardsStruct			rewardStruct = new RewardsStruct();

			if (rewards == null || rewards.Count < 1)
				return rewardStruct;

			foreach (var reward in rewards)
			{
				if (reward.isChest)
					rewardStruct.Chest = (ChestID)ChestID.Parse(typeof(ChestID), reward.Name);
				else if (reward.Name == "CN")
					rewardStruct.Coins = reward.Amount;
				else if (reward.Name == "DM")
					rewardStruct.Diamonds = reward.Amount;
				else if (reward.Name == "Cups")
					rewardStruct.Cups = reward.Amount;
			}

			return rewardStruct;
		}

		protected void SetRewardsDisplay(RewardsStruct rewardsStruct)
		{
			SetRewardsParentActive(rewardsStruct.Chest != null || rewardsStruct.Coins != null || rewardsStruct.Diamonds != null || rewardsStruct.Cups != null);
			SetChestReward(rewardsStruct.Chest);
			SetCoinReward(rewardsStruct.Coins);
			SetDiamondsReward(rewardsStruct.Diamonds);
			SetCupsReward(rewardsStruct.Cups);
		}

		/// <summary>
		/// Enable or disable the logic grouping GameObject, which contain rewards data.
		/// If can't find NoRewardGameObject reference, will try to set this logic group gameobject to its value.
		/// If can find NoRewardGameObject reference but no this logic group gameobject, will set NoRewardGameObject to the opposite value.
		/// If can find both, will enable this logic group gameobject AND set NoRewardGameObject to the opposite value.
		/// </summary>
		/// <param name="haveReward">
		/// If true, the representation of rewards will be visible, otherwise no reward GameObject will be visible.
		/// </param>
		protected void SetRewardsParentActive(bool haveReward)
		{
			if (NoRewardGO != null)
			{
				if (RewardsParentGO != null)
					RewardsParentGO.SetActive(true);

				NoRewardGO.SetActive(!haveReward);
			}
			else if (RewardsParentGO != null)
				RewardsParentGO.SetActive(haveReward);
		}

		protected void SetChestReward(ChestID? chest)
		{
			if (ChestReward != null)
			{
				ChestReward.gameObject.SetActive(chest != null);

				if (chest != null)
				{
					Chest		Chest = SoccerCurrency.SoccerInstance.GetChest((ChestID)chest);
					ChestReward.sprite = Chest.ChestClosedIcon;
				}
			}
		}

		protected void SetCoinReward(int? amount)
		{
			if (CoinReward != null)
			{
				CoinReward.gameObject.SetActive(amount != null);

				if (amount != null)
					CoinAmount.SetText(((int)amount).ToString());
			}
		}

		protected void SetDiamondsReward(int? amount)
		{
			if (DiamondReward != null)
			{
				DiamondReward.gameObject.SetActive(amount != null);

				if (amount != null)
					DiamondAmount.SetText(((int)amount).ToString());
			}
		}

		protected void SetCupsReward(int? amount)
		{
			if (CupsReward != null)
			{
				CupsReward.gameObject.SetActive(amount != null);

				if (amount != null)
					CupsAmount.SetText("+" + ((int)amount).ToString());
			}
		}


		/// <summary>
		/// A null field means the reward is absent and hides its widget. An amount of 0 still
		/// shows.
		/// </summary>
		protected struct RewardsStruct
		{
			public ChestID?	Chest;
			public int?		Coins;
			public int?		Diamonds;
			public int?		Cups;
		}
	}
}

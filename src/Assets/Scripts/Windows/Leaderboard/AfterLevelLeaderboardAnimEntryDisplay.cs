using System.Collections;
using Assets.Scripts.Objects.Chests;
using PlayFab.ClientModels;
using Assets.Scripts.Playfab.Seasons;
using Assets.Scripts.Playfab.Seasons.DataModels;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Windows.Leaderboard
{
	public class AfterLevelLeaderboardAnimEntryDisplay : SeasonLeaderboardEntryDisplay
	{
		private PlayerLeaderboardEntry _targetState;
		private RewardsStruct _targetRewards;

		/// <summary>
		/// Target rewards come from the season tier that is current when this is called, not when
		/// the animation plays.
		/// </summary>
		public void SetTargetState( PlayerLeaderboardEntry entry )
		{
			_targetState = entry;
			TierDefinition tierDefinition = SeasonRewardsPlayfab.Instance.CurrentTier;
			var rewards = tierDefinition.GetRewardByPosition( entry.Position );
			var rewardsStruct = GetRewardsAsStruct( rewards );
			_targetRewards = rewardsStruct;
		}

		public void ShowNewPosition()
		{
			// Positions are stored zero-based and shown one-based: a Position of 4 displays as 5.
			StartCoroutine( Interpolate( SetPositionNumber, ( int ) EntryData.Position + 1, ( int ) _targetState.Position + 1, 0.5f ) );
			// The rewards area stays visible only if the new position grants at least one kind of
			// reward.
			SetRewardsParentActive( _targetRewards.Coins != null || _targetRewards.Diamonds != null || _targetRewards.Chest != null || _targetRewards.Cups != null );
		}

		public void ShowNewCoinReward()
		{
			StartCoroutine( Interpolate( SetCoinReward, RewardsAsStruct.Coins, _targetRewards.Coins, 0.5f ) );
		}

		public void ShowNewDiamondsReward()
		{
			StartCoroutine( Interpolate( SetDiamondsReward, RewardsAsStruct.Diamonds, _targetRewards.Diamonds, 0.5f ) );
		}

		public void ShowNewChestReward()
		{
			SetChestReward( _targetRewards.Chest );
		}

		public void ShowNewTrophiesReward()
		{
			SetCupsReward( _targetRewards.Cups );
		}

		public void ShowNewScore()
		{
			StartCoroutine( Interpolate( SetScoreNumber, ( int ) EntryData.StatValue, ( int ) _targetState.StatValue, 0.5f ) );
		}

		private IEnumerator Interpolate( System.Action<int?> setter, int? from, int? to, float duration )
		{
			for( float t = 0.0f; t < 1.0f; t += Time.unscaledDeltaTime / duration )
			{
				// The ease-out curve 1-(1-t)^2 covers 75% of the change by t=0.5, so 100 to 200
				// shows 175 halfway through. A null end counts as 0 during the animation.
				int val = Mathf.RoundToInt( Mathf.Lerp( from ?? 0, to ?? 0, 1.0f - Mathf.Pow( 1.0f - t, 2 ) ) );
				setter( val );

				yield return null;
			}

			// The last call passes the exact target, including null, because the loop stops before
			// t reaches 1.
			setter( to );
		}
	}
}

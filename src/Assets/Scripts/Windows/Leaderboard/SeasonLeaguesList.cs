using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Playfab.Seasons;
using DorlaVia.View.Behaviour;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Leaderboard
{
    public class SeasonLeaguesList : ABaseLeaderboard<LeagueDescEntry>
	{
		public Transform 	EntriesParent;

		private bool		_initialized;
		private int			_currentLeagueIndex;

		protected internal override void OnShowView(BaseParentViewBehaviour parentView)
		{
			base.OnShowView(parentView);

			// OnShowView and OnEnable can both run for one showing. The flag keeps entries from
			// being instantiated twice.
			if (!_initialized)
				Initialize();

			ScrollToPlayerPos(0.25f);
		}

		private void OnEnable()
		{
			if (!_initialized)
				Initialize();

			ScrollToPlayerPos(0.25f);
		}

		private void Initialize()
		{
			// Returns without setting the flag, so a later show retries once season data exists.
			if (SeasonRewardsPlayfab.Instance == null || SeasonRewardsPlayfab.Instance.SeasonRewards == null)
				return;

			Assets.Scripts.Playfab.Data.SeasonTierID[] ids = ((Assets.Scripts.Playfab.Data.SeasonTierID[])System.Enum.GetValues(typeof(Assets.Scripts.Playfab.Data.SeasonTierID)));
			// Entries are built from the last tier down, so the highest tier is the first child,
			// at the top.
			for (int i = ids.Length - 1; i >= 0; --i)
			{
				Assets.Scripts.Playfab.Data.SeasonTierID id = (Assets.Scripts.Playfab.Data.SeasonTierID)i;
				
				GameObject go = Instantiate(EntryPrefab, EntriesParent);
				LeagueDescEntry entry = go.GetComponent<LeagueDescEntry>();
				entry.Initialize(id);

				if (id == SeasonRewardsPlayfab.Instance.SeasonDataValue?.Tier)
				{
					_currentLeagueIndex = i;
				}
			}

			LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)EntriesParent);

			_initialized = true;
		}

        /// <summary>
        /// 0-1 where 0 ~ bottom, and 1 ~ top
        /// </summary>
        protected override float GetPlayerEntryScrollPosition()
        {
            // With 5 entries and the player at tier 2 this gives 0.4.
            return _currentLeagueIndex / (float)EntriesParent.childCount;
        }
    }
}

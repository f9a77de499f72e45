/*
 * Saved player statistics, counting matches, goals, chest tokens, lab use and cross-promo displays
 * for multiplayer, campaign and league play. Totals are computed from the per-mode counters rather
 * than stored. Every assignment to MatchesWonMultiplayer dispatches SignalChestWonMatches,
 * including the reset in WriteDefaults, so listeners must tolerate a dispatch at a value of 0. The
 * won counters keep private serialized backing fields so they persist behind properties.
 */
using System.Collections.Generic;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Saving;
using DorlaVia.Server.Playfab;
using UnityEngine;

namespace Assets.Scripts.Data
{
	public class StatsDataSO : ASaveObject
	{
		public int MatchesPlayedMultiplayer;
		public int MatchesPlayedCampaign;

		public int TimerMatchesPlayed;
		
		[SerializeField]
		private int _matchesWonMultiplayer;

		public int MatchesLostMultiplayer;

		public int MatchesTiedMultiplayer;

		public int MatchesWonCampaign;
		public int MatchesLostCampaign;

		public int CardUpgraded;

		public int ScoredGoals;
		public int ReceivedGoals;

		public int LabExperiments;

		public int ChestStars;
		public int ChestGoals;

		public long LastChestTimeTicks = 0;
		public int NumOfRevives = 0;

		// ------------------------------------- LEAGUES ------------------------------------ //
		
		public int MatchesPlayedLeague;
		public int ScoredGoalsLeague;
		public int ReceivedGoalsLeague;

		public PlayfabManager.TournamentsHistory TournamentHistories;

        [SerializeField]
		private int _matchesWonLeague;

        // ------------------------------------ CROSSPROMO ----------------------------------//

        public List<CrossPromoInfo> NumOfShowedPromo;
        public int MAX_PROMO_SHOW = 2;
		
		// LEAGUES

		public int ChestGoalsAdded;

		/// <summary>
		/// TimerMatchesPlayed, MatchesPlayedLeague, LastChestTimeTicks, ChestSkullsAdded and
		/// TournamentHistories are not reset here and keep their values.
		/// </summary>
		public override void WriteDefaults()
		{
			MatchesPlayedMultiplayer = 0;
			MatchesWonMultiplayer = 0;
			MatchesLostMultiplayer = 0;
			MatchesTiedMultiplayer = 0;
			MatchesPlayedCampaign = 0;
			MatchesWonCampaign = 0;
			MatchesLostCampaign = 0;
			
			MatchesWonLeague = 0;
			ScoredGoalsLeague = 0;
			ReceivedGoalsLeague = 0;

			CardUpgraded = 0;

			ScoredGoals = 0;
			ReceivedGoals = 0;

			LabExperiments = 0;

			ChestStars = 0;
			ChestGoals = 0;
			NumOfRevives = 0;

			MAX_PROMO_SHOW = 2;
			NumOfShowedPromo = new List<CrossPromoInfo>();
		}

		public int MatchesPlayedTotal
		{
			get { return  MatchesPlayedMultiplayer + MatchesPlayedCampaign; }
		}

		public int MatchesWonMultiplayer
		{
			get { return _matchesWonMultiplayer; }
			// The signal fires on every assignment, whether the count rose, fell or stayed the
			// same, so 3 then 4 dispatches twice.
			set
			{
				_matchesWonMultiplayer = value;
				AddBriefcaseMatchWon();
			}
		}

		public int MatchesWonTotal
		{
			get { return MatchesWonMultiplayer + MatchesWonCampaign; }
		}

		public int MatchesLostTotal
		{
			get { return MatchesLostMultiplayer + MatchesLostCampaign; }
		}

		public int MatchesWonLeague
		{
			get { return _matchesWonLeague; }
			set
			{
				_matchesWonLeague = value;
			}
		}
		
		private readonly strange.extensions.signal.impl.Signal _signalChestWonMatches = new strange.extensions.signal.impl.Signal();
		public strange.extensions.signal.impl.Signal SignalChestWonMatches { get { return _signalChestWonMatches; } }

		private void AddBriefcaseMatchWon()
		{
			_signalChestWonMatches.Dispatch();
		}
	}
}

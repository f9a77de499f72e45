/*
 * A serializable match record that adds a MatchID to BasicMatchSO. The constructor that takes only
 * an ID runs the base's parameterless constructor.
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class MatchSO : BasicMatchSO
    {
        public string MatchID;

        public MatchSO () : base ()
        {
        }

        public MatchSO(string matchID)
        {
            MatchID = matchID;
        }

        public MatchSO(string matchID, string team1ID, string team2ID) : base(team1ID, team2ID)
        {
            MatchID = matchID;
        }

    }
}

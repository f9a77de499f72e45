/*
 * Holds league level data on top of LevelSettings: an opponent scale, three more opponent card IDs
 * next to four level values, and a match setup, all public fields with no behavior of their own.
 */
using Assets.ExternalAssets.DorlaVia.CupSystem;
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Screens.CupMapScreen.CupObjects;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Screens.MapScreen.CampaignObjects;
using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
    /// <summary>
    /// League level settings; Level holds the first opponent slot's level, beside Level2 to Level4.
    /// </summary>
    public class LeagueLevelSetings : LevelSettings
    {
        public float                OpponentScale;

        // Player 1 -  Opponent 1
        public int                  Level;
        public CharacterCardID      Opponent2;
        public CharacterCardID      Opponent3;
        public CharacterCardID      Opponent4;
        public int                  Level2;
        public int                  Level3;
        public int                  Level4;

        public BasicMatch           MatchSetup;
    }
}

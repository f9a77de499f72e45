/*
 * Keeps campaign-wide save state as public fields on a DorlaVia save object: last campaign and
 * match, tutorial flags, piggy bank, lucky wheel, daily counters, difficulty and the chosen
 * character.
 */
namespace Assets.Scripts.Data
{
    public class CampaignGlobalSO : DorlaVia.Saving.ASaveObject
    {
        public string LastCampID;
        public string LastCampMatchID;
        public int LastShownCrowns;
        public bool Tutorial1Played;
        public bool Tutorial2Played;
        public int PiggyBankBalance;
        public bool LuckyWheelReset;
        public int LuckyWheelFreeSpins;
        public int LuckyWheelDiamondsSpin;
        public bool LuckyWheelVideoSpin;
        public int DailyIncome;
        public int DailyTournamentMatchesPlayed;
        public int DailyTournamentLeaderboardVersion;
        public int CurrentDifficulty;
        public int HighestDifficultySeen;
        public Assets.Scripts.Data.Character.CharacterSettings SelectedCharacter;

        /// <summary>
        /// Resets only some fields. LastShownCrowns, LuckyWheelReset, LuckyWheelDiamondsSpin,
        /// LuckyWheelVideoSpin, the leaderboard version, both difficulty fields and
        /// SelectedCharacter keep whatever values they already hold.
        /// </summary>
        public override void WriteDefaults()
        {
            LastCampID = null;
            LastCampMatchID = null;
            Tutorial1Played = false;
            Tutorial2Played = false;
            PiggyBankBalance = 10;
            LuckyWheelFreeSpins = 1;
            DailyIncome = 0;
            DailyTournamentMatchesPlayed = 0;
        }

        public override void OnInitialized()
        {
            base.OnInitialized();
        }

        /// <summary>
        /// Being static, this one value is shared by every instance instead of belonging to a save
        /// object, and it starts at 0 whenever the type loads.
        /// </summary>
        public static int StarsAtLastCheck = 0;
    }
}

namespace Assets.Scripts.Playfab.Seasons.DataModels
{
    /// <summary>
    /// Period name and offset as stored in the season title data.
    /// </summary>
    public class ResetSchedule
    {
        public string Period;
        public int PeriodOffset;
    }
}

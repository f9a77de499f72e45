namespace Assets.Scripts.Playfab.Seasons.DataModels
{
    /// <summary>
    /// One season reward: Name and Amount. isChest flags chest rewards.
    /// </summary>
    public class RewardDefinition
    {
        public string Name;
        public int Amount;
        public bool isChest;
    }
}

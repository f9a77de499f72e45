namespace Assets.Scripts.Data.AppData
{
	/// <summary>
	/// Groups the shared crown values with the array of boss definitions.
	/// </summary>
	public class BossDefinitionsWrapper
	{
		public int GeneralRewardCrowns;
		public int CrownsSpaceAfterLeagues;
		public BossDefinition[] Bosses;
	}
}

/*
 * Data tying an ability action and trigger to a data string and the first level it is available
 * from.
 */
namespace Assets.Scripts.Objects.SpecialAbility{

	public class SpecialAbilityInfo
	{
		public SpecialAbilityAction Action;
		public string Data;
		public SpecialAbilityTrigger Trigger;
		public int AviableFromlevel = 1;
	}
	
}

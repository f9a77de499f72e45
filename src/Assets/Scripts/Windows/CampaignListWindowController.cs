/*
 * Window with no setup of its own; opening it prepares nothing.
 */
namespace Assets.Scripts.Windows
{
	using Core.Dough;
	using Extensions;
	using UI;

	public class CampaignListWindowController : WindowControllerExtended
	{
		protected internal override void PrepareToOpenWindow(object context)
		{
		}
	}
}

using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Windows.Extensions
{
	public abstract class WindowControllerExtended : BaseWindowController
	{
		
		[Header( "Currency Overlay" )]
		
		public CurrencyID[] OverlayCurrencies;
		public bool ShowPiggy;

		protected internal override void OnWindowStateChange()
		{
			base.OnWindowStateChange();

			// Currencies and piggy state are applied only once the window is open and focused, so
			// a window still transitioning or sitting behind another does not change the overlay.
			if( HasFocus && State == WindowDetail.WindowState.Opened )
			{
				WindowExt.SetWindowCurrencies( OverlayCurrencies );
				WindowExt.SetPiggyShowState( ShowPiggy );
			}
		}
	}
}

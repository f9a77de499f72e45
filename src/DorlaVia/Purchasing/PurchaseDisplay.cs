/*
 * Shows store metadata in uGUI Text fields. Each field is optional: a null field makes its Enabled
 * property false, and the base class then never reads or writes that text.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DorlaVia.Purchasing
{
	public class PurchaseDisplay : APurchaseDisplay
	{
		[Tooltip("[Optional] Displays the localized title from the app store")]
		public Text TitleText;

		[Tooltip("[Optional] Displays the localized description from the app store")]
		public Text DescriptionText;

		[Tooltip("[Optional] Displays the localized price from the app store")]
		public Text PriceText;

		public override bool TitleEnabled { get { return TitleText != null; } }
		public override bool DescriptionEnabled { get { return DescriptionText != null; } }
		public override bool PriceEnabled { get { return PriceText != null; } }

		/// <summary>
		/// These accessors assume the field is assigned; the base class checks the matching Enabled
		/// property before each write.
		/// </summary>
		public override string Title { get { return TitleText.text; } set { TitleText.text = value; } }
		public override string Description { get { return DescriptionText.text; } set { DescriptionText.text = value; } }
		public override string Price { get { return PriceText.text; } set { PriceText.text = value; } }
	}
}

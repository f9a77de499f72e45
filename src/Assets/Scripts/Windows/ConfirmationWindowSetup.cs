using Assets.Scripts.Utils.I2Utils;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Windows
{
	/// <summary>
	/// Each configured confirmation dialog style is a separate asset created from this menu entry.
	/// </summary>
	[ CreateAssetMenu( fileName = "ConfirmationWindowSetup", menuName = "DorlaVia/Window/Confirmation Window Setup" ) ]
	public class ConfirmationWindowSetup : ScriptableObject
    {
		public Sprite IconSprite;
		/// <summary>
		/// Field defaults apply only to newly created assets; changing them leaves existing assets
		/// as they were saved.
		/// </summary>
		public I2ColoredTermSelector TitleTerm = new I2ColoredTermSelector( false, Color.white, false, Color.black );
		public I2ColoredTermSelector MainTextTerm = new I2ColoredTermSelector( false, Color.black, false, ColorHelper.ConvertStringToColor( "CACACAFF" ) );


		[ Header( "Buttons" ) ]
		public Position YesButtonPosition = Position.Right;
			[ Space( 5.0f ) ]
		public bool YesEnabled = true;
		public I2ColoredTermSelector YesTerm = new I2ColoredTermSelector( true, ColorHelper.ConvertStringToColor( "325800FF" ), true, ColorHelper.ConvertStringToColor( "D7FF7CDA" ) );
		public Color YesButtonColor = ColorHelper.ConvertStringToColor( "98E800FF" );

			[ Space( 5.0f ) ]
		public bool NoEnabled = true;
		public I2ColoredTermSelector NoTerm = new I2ColoredTermSelector( true, ColorHelper.ConvertStringToColor( "4F1500FF" ), true, ColorHelper.ConvertStringToColor( "FFAA7CDA" ) );
		public Color NoButtonColor = ColorHelper.ConvertStringToColor( "FF6400FF" );

		#region Enums
		public enum Position
		{
			Left,
			Right,
		}
		#endregion
	}
}

using UnityEngine;
using DorlaVia.EditorUtils.EditorAttributes;

namespace DorlaVia.Server.Playfab
{
	/// <summary>
	/// Each Override flag pairs with the title id beneath it, one pair per platform and build type.
	/// ConditionalHide names the flag that governs each id.
	/// </summary>
	public class PlayfabSettingsPlatformOverride : ScriptableObject
	{
		public bool OverrideAndroidDebug;
		[ConditionalHide("OverrideAndroidDebug")]
		public string AndroidDebugTitleId;

		public bool OverrideAndroidRelease;
		[ConditionalHide("OverrideAndroidRelease")]
		public string AndroidReleaseTitleId;

		public bool OverrideWebGLDebug;
		[ConditionalHide("OverrideWebGLDebug")]
		public string WebGLDebugTitleId;

		public bool OverrideWebGLRelease;
		[ConditionalHide("OverrideWebGLRelease")]
		public string WebGLReleaseTitleId;
		
		public bool OverrideIOSDebug;
		[ConditionalHide("OverrideIOSDebug")]
		public string IOSDebugTitleId;

		public bool OverrideIOSRelease;
		[ConditionalHide("OverrideIOSRelease")]
		public string IOSReleaseTitleId;
	}
}

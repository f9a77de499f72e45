using UnityEngine;

namespace Assets.Scripts.Screens
{
	/// <summary>
	/// Has no members or behaviour of its own.
	/// </summary>
	public class SRSceneSpecificOptions : MonoBehaviour
	{
	}
}

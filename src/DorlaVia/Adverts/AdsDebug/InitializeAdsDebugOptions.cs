/*
 * Empty MonoBehaviour component with no fields or methods of its own.
 */
using UnityEngine;

namespace DorlaVia.Adverts.AdsDebug
{
	public class InitializeAdsDebugOptions : MonoBehaviour
	{
	}
}

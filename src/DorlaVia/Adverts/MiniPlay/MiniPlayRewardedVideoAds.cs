/*
 * Implements IRewardedVideoAds and exposes a ProductionAdTag string and a
 * UseDebugAdTagInDevelopment flag, which is on by default.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Adverts.MiniPlay
{
	public class MiniPlayRewardedVideoAds : MonoBehaviour, IRewardedVideoAds
	{
		public string ProductionAdTag;
		public bool UseDebugAdTagInDevelopment = true;
	}
}

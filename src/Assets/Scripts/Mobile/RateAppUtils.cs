/*
 * Decides whether to show the rate-app window and opens it on the window root when all checks
 * pass. The window is not shown if the feature is switched off or fewer than MatchesPlayedLimit
 * matches have been played. It is shown only when more than HoursBetweenDisplay hours have passed
 * since the stored last-shown time. The return value tells the caller whether the window was
 * opened.
 */
using System;
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Utils.Analytics;
using Boomlagoon.JSON;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core;
using Assets.Scripts.Utils;
using DorlaVia.View.Window;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.I2Utils;

namespace Assets.Scripts.Mobile
{
public class RateAppUtils  {

	public static bool OpenWindowIfAppropriate()
	{
		if(GlobalData.ApplicationData.RateAppOff) return false;

		if(GlobalData.StatsData.MatchesPlayedTotal < MatchesPlayedLimit) return false;

		long currentTimeTicks = DateTime.UtcNow.Ticks;
		long hoursBetweenIntsertionTicks = TimeSpan.FromHours(HoursBetweenDisplay).Ticks;

		// Both sides are in ticks (100 ns units), so RateAppLastShown is compared as a tick count.
		// 0.12 hours is 432 seconds, which is 4,320,000,000 ticks, so the window opens once the
		// stored time is more than 7.2 minutes old.
		if (currentTimeTicks - GlobalData.ApplicationData.RateAppLastShown > hoursBetweenIntsertionTicks)
		{
			WindowManager.Instance.OpenWindowOnRoot(WindowID.RateApp);
			return true;
		} 
		return false;
	}

	/// <summary>
	/// These are public static fields, so other code can change the display gap and the match
	/// threshold at runtime.
	/// </summary>
	public static double HoursBetweenDisplay = 0.12;
	public static int MatchesPlayedLimit = 12;
}
}

/*
 * Tints a background image and a set of building images by hour of day, blending between hourly
 * color points that wrap around midnight. UpdateColors picks the nearest point at or before the
 * current hour and the nearest at or after it. When one side has no point, it takes the latest or
 * earliest point across midnight, and InterpolateAndSetColor blends both colors between the two.
 */
using UnityEngine;
using UnityEngine.UI;

public class DaytimeLightingChange : MonoBehaviour
{
    [System.Serializable]
    public struct ColorPoint
    {
        public int Hour;
        public Color ColorBuilding;
        public Color ColorBackground;
    }


    public Image BackgroundImage;
    // Array of Images for buildings
    public Image[] Buildings;
    /// <summary>
    /// With UseMockTime set, MockTime replaces the clock hour, so colors can be previewed through
    /// the context menu.
    /// </summary>
    public int MockTime;
    public bool UseMockTime;
    public ColorPoint[] ColorPoints;



    [ContextMenu ("update colors")]
    public void UpdateColors()
    {
        if (ColorPoints.Length == 0) { return; } //or default color
        if (ColorPoints.Length == 1) //same colors all the time
        {
            SetColors (ColorPoints[0].ColorBackground, ColorPoints[0].ColorBuilding);
            return;
        }

        // Only the whole hour of local time is used, so colors change in hourly steps.
        int realTime = System.DateTime.Now.Hour;
        if (UseMockTime)
        {
            realTime = MockTime;
        }

        ColorPoint prevPoint = new ColorPoint() { Hour = -1 };
        ColorPoint maxPoint = new ColorPoint() { Hour = -1 };
        ColorPoint nextPoint = new ColorPoint() { Hour = 25 };
        ColorPoint minPoint = new ColorPoint() { Hour = 25 };

        // Order in ColorPoints does not matter; when two points share an hour, the first one
        // listed wins for every pick.
        foreach (var point in ColorPoints)  //find if theres hour point to actualy hour
        {
            if (point.Hour > prevPoint.Hour && point.Hour <= realTime) //time is between hours
            {
                prevPoint = point;
            }

            if (point.Hour > maxPoint.Hour)
            {
                maxPoint = point;
            }

            if (point.Hour < nextPoint.Hour && point.Hour >= realTime)
            {
                nextPoint = point;
            }

            if (point.Hour < minPoint.Hour)
            {
                minPoint = point;
            }
        }

        if (prevPoint.Hour == -1) //there could by only one piont after midnight
        {
            prevPoint = maxPoint;
        }

        if (nextPoint.Hour == 25) //there could by only one piont before midnight
        {
            nextPoint = minPoint;
        }

        // Example with points at 6, 12 and 20: at hour 15 the pair is 12 and 20, at hour 22 it is
        // 20 and 6, and at hour 3 it is again 20 and 6.
        InterpolateAndSetColor (prevPoint, nextPoint, realTime);
    }

    private void InterpolateAndSetColor(ColorPoint point1, ColorPoint point2, int currentTime)
    {
        float lerpValue;

        // Example: between 12 and 20 at hour 15, the value is (15 - 12) / 8 = 0.375.
        if (point1.Hour < point2.Hour)  // point is between midnight and current time
        {
            lerpValue = Mathf.InverseLerp (point1.Hour, point2.Hour, currentTime);
            SetColors (Color.Lerp (point1.ColorBackground, point2.ColorBackground, lerpValue), Color.Lerp (point1.ColorBuilding, point2.ColorBuilding, lerpValue));
        }
        else
        {
            // Determine lerpValue based on the lapsed time from the first point to currentTime
            if (currentTime >= point1.Hour)
            {
                // Adding 24 to the later hour unrolls the span over midnight, so 20 to 6 becomes
                // 20 to 30 and hour 22 gives 0.2. If both points share an hour, as when the
                // current hour matches a point, hour 12 gives a range of 12 to 36 and a value of
                // 0, so that point's colors are used.
                lerpValue = Mathf.InverseLerp (point1.Hour, point2.Hour + 24, currentTime);
            }
            else
            {
                // After midnight the current hour is shifted too: hour 3 becomes 27, giving 0.7
                // between 20 and 30.
                lerpValue = Mathf.InverseLerp (point1.Hour, point2.Hour + 24, currentTime + 24);
            }
            SetColors (Color.Lerp (point1.ColorBackground, point2.ColorBackground, lerpValue), Color.Lerp (point1.ColorBuilding, point2.ColorBuilding, lerpValue));
        }
    }



    private void SetColors(Color colorBackground, Color colorBuilding)
    {
        if (BackgroundImage)
        {
            BackgroundImage.color = colorBackground;
        }

        SetBuildingsColor (colorBuilding);
    }

    /// <summary>
    /// Null entries in Buildings are skipped.
    /// </summary>
    private void SetBuildingsColor(Color c)
    {
        foreach (var Building in Buildings)
        {
            if (Building)
            {
                Building.color = c;
            }
        }
    }
}

// Stand-ins for outside packages that the game's files only import and never call: DOTween
// (DG.Tweening), Zenject, Boomlagoon JSON (Boomlagoon.JSON) and Unity Analytics (UnityEngine.Analytics).
// An empty namespace in another assembly is invisible to 'using', so each holds one small type.
namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        OutBounce,
        OutElastic,
        InOutElastic
    }
}

namespace Zenject
{
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property | System.AttributeTargets.Method | System.AttributeTargets.Parameter)]
    public class InjectAttribute : System.Attribute
    {
    }
}

namespace Boomlagoon.JSON
{
    public enum JSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }
}

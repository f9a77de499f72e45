// Stand-in for Unity Ads (UnityEngine.Advertisements). The game's files only import the namespace and
// call nothing in it; this result type is what keeps the namespace present.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}

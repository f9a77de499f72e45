using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
    /// <summary>
    /// Marks the root of a level's background prefab, which the level screen hands to the match.
    /// </summary>
    public class LevelBackgroundPreset : MonoBehaviour
    {
    }
}

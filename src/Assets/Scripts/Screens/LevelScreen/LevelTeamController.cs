/*
 * An empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelTeamController : MonoBehaviour
    {
        
    }
}

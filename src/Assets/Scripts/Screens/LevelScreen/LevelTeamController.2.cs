/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;
namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelTeamController : MonoBehaviour
    {
    }
}

/*
 * A MonoBehaviour component that declares no fields or methods.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class DebugPlayerStatsOverrider : MonoBehaviour
    {

    }
}

/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using Assets.Scripts.Utils.Pools;
using UnityEngine;

namespace Assets.Scripts.Screens
{
    public class SRSceneSpecificOptions : MonoBehaviour
    {

    }
}

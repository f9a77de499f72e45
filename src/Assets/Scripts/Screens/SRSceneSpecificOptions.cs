/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;

namespace Assets.Scripts.Screens
{
    public class SRSceneSpecificOptions : MonoBehaviour
    {

    }
}

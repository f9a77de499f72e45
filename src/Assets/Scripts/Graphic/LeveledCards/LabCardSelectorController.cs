/*
 * An empty component with no fields or behaviour.
 */
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class LabCardSelectorController : MonoBehaviour
    {

    }
}

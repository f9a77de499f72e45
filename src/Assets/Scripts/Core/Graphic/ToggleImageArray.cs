/*
 * A row of toggle images shown together, for example the stars a match was won with; subclasses
 * set each image's state.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Graphic
{
    public class ToggleImageArray : MonoBehaviour
    {
        public ToggleImage[] ToggleDisplays;
    }
}

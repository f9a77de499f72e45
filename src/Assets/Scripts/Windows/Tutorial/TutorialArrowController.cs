/*
 * The arrow of the tutorial overlay that points at the hole. TutorialMainWindow hides it while the
 * hole moves and shows it again once the hole has arrived.
 */
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialArrowController : MonoBehaviour
    {
    }
}

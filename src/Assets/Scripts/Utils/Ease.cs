/*
 * Eases a progress value t, with zero slope at t=0 and t=1.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class Ease : MonoBehaviour
    {
        public static float SmoothInOut(float t)
        {
            // Evaluates 6t^5−15t^4+10t^3. Example: t=0.5 gives 0.125·(0.5·(3−15)+10)=0.125·4=0.5.
            return t*t*t*(t*(6f*t -15f)+10f);
        }
    }
}

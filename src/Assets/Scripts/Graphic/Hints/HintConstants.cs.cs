/*
 * Shared integer limits; NumOfAppStartsActive is the app-open bound that the hint controllers
 * check.
 */
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints {
    public class HintConstants : MonoBehaviour {
        public const int NumOfAppStartsActive = 20;
        public const int Tutorial2StartLevel = 20;
        public const int HigherDiffShowStartLevel = 11;
        public const int AbilityUseStartLeague = 1;
    }
}

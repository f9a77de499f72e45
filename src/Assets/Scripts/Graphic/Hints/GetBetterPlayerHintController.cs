/*
 * A MonoBehaviour with an empty constructor and empty Start and Update, so attaching it changes
 * nothing at runtime.
 */
using static Assets.Scripts.Data.GlobalData;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Graphic.Hints {
    public class GetBetterPlayerHintController : MonoBehaviour {
        public GetBetterPlayerHintController() 
        {

        }
        
        void Start () {
            
        }
	
        void Update () {
	
        }
    }
}

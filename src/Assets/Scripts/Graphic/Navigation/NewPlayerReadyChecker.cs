/*
 * Shows or hides a badge object from the new-card hint flag: the badge is hidden while the album
 * screen is current and otherwise mirrors the flag. The flag is re-read on enable and then tracked
 * through the hints signal, which is followed only while enabled. Screen changes are followed from
 * Start until destruction, even while the object is disabled.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts.Graphic.Navigation
{
    public class NewPlayerReadyChecker : MonoBehaviour
    {
        public GameObject TargetObject;
        private bool _newPlayerInCollection;


        private void Start()
        {
            ScreenMgr.OnScreenChangedSignal.AddListener(OnScreenChanged);
        }

        private void OnEnable()
        {
            _newPlayerInCollection = GlobalData.HintsData.NewPlayerInCollection;
            GlobalData.HintsData.OnNewPlayerSignal.AddListener(SetNewPlayerInCollection);
        }

        private void OnDisable()
        {
            GlobalData.HintsData.OnNewPlayerSignal.RemoveListener(SetNewPlayerInCollection);
        }

        private void OnDestroy()
        {
            // Guards against the screen manager being null during teardown.
            if (ScreenMgr != null)
            {
                ScreenMgr.OnScreenChangedSignal.RemoveListener(OnScreenChanged);
            }
        }

        private void OnScreenChanged(string screenID)
        {
            if (screenID != ScreenIDs.ALBUM_SCREEN)
            {
                if (this.TargetObject != null)
                {
                    TargetObject.SetActive(_newPlayerInCollection);
                }
            }
            else
            {
                if (this.TargetObject != null)
                {
                    TargetObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Applies the new value to the badge at once, whatever screen is current; the album rule
        /// is applied again on the next screen change.
        /// </summary>
        private void SetNewPlayerInCollection(bool value)
        {
            _newPlayerInCollection = value;
            if (this.TargetObject != null)
            {
                TargetObject.SetActive(_newPlayerInCollection);
            }
        }

    }
}

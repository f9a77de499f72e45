/*
 * Opens Url with Application.OpenURL when the assigned Button is clicked. The listenerRegistered
 * flag stops repeated enables from adding the listener twice.
 */
using DorlaVia.Server.Playfab;
using Assets.Scripts.Windows;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class URLButton : MonoBehaviour
    {
        public Button Button;
        public string Url;

        private bool listenerRegistered;

        private void OnEnable()
        {
            if (Button != null && listenerRegistered == false)
            {
                Button.onClick.AddListener(OnClicked);
                listenerRegistered = true;
            }
        }

        private void OnDisable()
        {
            if (Button != null && listenerRegistered)
            {
                Button.onClick.RemoveListener(OnClicked);
            }

            // The flag is cleared even when Button is null, so the next enable tries to register
            // again.
            listenerRegistered = false;
        }

        private void OnClicked()
        {
            Application.OpenURL(Url);
        }
    }
}

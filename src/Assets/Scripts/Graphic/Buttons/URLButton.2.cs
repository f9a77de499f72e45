/*
 * Opens the configured Url through Application.OpenURL when the assigned Button is clicked, adding
 * the click listener while the component is enabled and removing it when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class URLButton : MonoBehaviour
    {
        public Button Button;
        public string Url;

        /// <summary>
        /// Prevents adding the listener twice on repeated OnEnable calls; OnDisable clears it even
        /// when Button is null.
        /// </summary>
        bool listenerRegistered;

        void OnEnable()
        {
            if (Button != null && !listenerRegistered)
            {
                Button.onClick.AddListener(OnClicked);
                listenerRegistered = true;
            }
        }

        void OnDisable()
        {
            if (Button != null && listenerRegistered)
            {
                Button.onClick.RemoveListener(OnClicked);
            }

            listenerRegistered = false;
        }

        void OnClicked()
        {
            Application.OpenURL(Url);
        }
    }
}

using UnityEngine;

namespace DorlaVia.Server
{
    /// <summary>
    /// Links the advertising id to the server account. The PlayerPrefs flag is set only after a
    /// successful link, so any failure is retried on the next start.
    /// </summary>
    public class AdvertiserIDRegistration : MonoBehaviour
    {
        private static readonly string RegistrationSaveName = "AAID_reg_done";

        private IRegisterAAIDInterface _server;

        /// <summary>
        /// Needs a component implementing IRegisterAAIDInterface on the same GameObject.
        /// </summary>
        private void Awake()
        {
            _server = GetComponent<IRegisterAAIDInterface>();
        }

        private void Start()
        {
            var alreadyDone = PlayerPrefs.GetInt(RegistrationSaveName, 0);

            if (_server == null)
            {
                Debug.LogErrorFormat("[AdvertiserIDRegistration] Component with IRegisterAAIDInterface not found!");
                return;
            }

            if (alreadyDone == 0)
            {
                if (_server.IsLoggedIn)
                {
                    OnLoggedIn();
                }
                else
                {
                    Debug.LogWarning("[AdvertiserIDRegistration] Waiting for server login");
                    // OnLoggedIn removes this listener, so the request is sent once per login.
                    _server.SignalOnLoginSuccess.AddListener(OnLoggedIn);
                }
            }
            else
            {
                Debug.Log("[AdvertiserIDRegistration] AAID already registred");
            }
        }

        private void OnLoggedIn()
        {
            Debug.Log("[AdvertiserIDRegistration] Server logged in");
            _server.SignalOnLoginSuccess.RemoveListener(OnLoggedIn);

            Application.RequestAdvertisingIdentifierAsync(OnAAIDReceive);
        }

        private void OnAAIDReceive(string advertisingId, bool trackingEnabled, string error)
        {
            Debug.LogFormat("[AdvertiserIDRegistration] - ID: {0}, trackingEnabled: {1}, error: {2}", advertisingId, trackingEnabled, error);

            // An empty id or a reported error skips linking. The flag stays unset, so the next
            // start tries again.
            if (!string.IsNullOrEmpty(advertisingId) && string.IsNullOrEmpty(error))
            {
                _server.LinkAAID(advertisingId, OnRegistrationResult);
            }
        }

        private void OnRegistrationResult(bool successful, string errorMessage)
        {
            if (successful)
            {
                Debug.Log("[AdvertiserIDRegistration] Custom id registered");
                PlayerPrefs.SetInt(RegistrationSaveName, 1);
            }
            else
            {
                Debug.LogWarningFormat("[AdvertiserIDRegistration] Failed to register custom id, error: {0}", errorMessage);
            }
        }
    }
}

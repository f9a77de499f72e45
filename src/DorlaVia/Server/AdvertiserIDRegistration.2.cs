/*
 * Once the sibling server component reports login, requests the device advertising identifier,
 * links it to the account and saves a PlayerPrefs flag so later launches skip this. Without a
 * confirmed link the flag stays unset and the next Start retries.
 */
using UnityEngine;

namespace DorlaVia.Server
{
	public class AdvertiserIDRegistration : MonoBehaviour
	{
		private static readonly string RegistrationSaveName = "AAID_reg_done";

		private IRegisterAAIDInterface _server;

		private void Awake ()
		{
			// Searches only this GameObject; Start relies on Awake having run first.
			this._server = GetComponent<IRegisterAAIDInterface> ();
		}

		private void Start ()
		{
			int hasRegistered = PlayerPrefs.GetInt (RegistrationSaveName, 0);

			if (this._server == null) {
				Debug.LogErrorFormat ("[AdvertiserIDRegistration] Component with IRegisterAAIDInterface not found!");
				return;
			}

			if (hasRegistered == 0) { // not registered yet
				if (this._server.IsLoggedIn) {
					OnLoggedIn ();
				}
				else {
					Debug.LogWarning ("[AdvertiserIDRegistration] Waiting for server login");
					this._server.SignalOnLoginSuccess.AddListener (OnLoggedIn);
				}
			}
		}

		private void OnLoggedIn ()
		{
			// Removed first so a later login signal cannot start a second request.
			this._server.SignalOnLoginSuccess.RemoveListener (OnLoggedIn);
			Application.RequestAdvertisingIdentifierAsync (OnAAIDReceive);
		}

		private void OnAAIDReceive (string advertisingId, bool trackingEnabled, string error)
		{
			// Needs a non-empty identifier and no error; otherwise nothing is linked or stored.
			bool hasValidAAID = !string.IsNullOrEmpty (advertisingId) && string.IsNullOrEmpty (error);

			if (hasValidAAID) {
				this._server.LinkAAID (advertisingId, OnRegistrationResult);
			}
		}

		private void OnRegistrationResult (bool successful, string errorMessage)
		{
			if (successful) {
				PlayerPrefs.SetInt (RegistrationSaveName, 1);
			}
			else {
				Debug.LogErrorFormat ("[AdvertiserIDRegistration] Failed to register custom id, error: {0}", errorMessage);
			}
		}
	}
}

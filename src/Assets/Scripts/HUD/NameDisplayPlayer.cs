/*
 * Keeps the name label in step with the player's PlayFab name. It writes the name on enable and
 * listens for the player-info-loaded signal until disabled, so a name that arrives later still
 * updates the label.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.HUD
{
  public class NameDisplayPlayer : MonoBehaviour
  {
    public TextMeshProUGUI NameText;

    /// <summary>
    /// Prevents adding the listener twice or removing one that was never added.
    /// </summary>
    private bool _bListenerRegistered;

    private void OnEnable()
    {
      UpdateName();
      Subscribe();
    }

    private void OnDisable()
    {
      Unsubscribe();
    }

    private void Subscribe()
    {
      if (!_bListenerRegistered)
      {
        _bListenerRegistered = true;

        Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.AddListener(UpdateName);
      }
    }

    private void Unsubscribe()
    {
      if (_bListenerRegistered)
      {
        _bListenerRegistered = false;

        // Removal is skipped when the manager instance is null.
        if (Singleton<PlayfabManager>.Instance != null)
        {
          Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.RemoveListener(UpdateName);
        }
      }
    }

    private void UpdateName()
    {
      NameText.text = Singleton<PlayfabManager>.Instance.PlayerName;
    }
  }
}

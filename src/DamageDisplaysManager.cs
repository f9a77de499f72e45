/*
 * Pools damage numbers under this object. ShowDamage reuses an inactive display if one exists and
 * otherwise instantiates the prefab. Each display's active-changed signal keeps the inactive list
 * in step. The manager's listener is removed from every display when the manager is disabled and
 * added back when it is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DamageDisplaysManager : MonoBehaviour
{
  public GameObject DamageDisplayPrefab;

  /// <summary>
  /// Every display created so far, kept so listeners can be removed and re-added when the manager
  /// is disabled and enabled.
  /// </summary>
  private readonly List<DamageDisplay> _allDamageDisplays = new List<DamageDisplay>();
  private readonly List<DamageDisplay> _inactiveDamageDisplays = new List<DamageDisplay>();

  private void OnEnable()
  {
    foreach (var damageDisplay in _allDamageDisplays)
    {
      damageDisplay.SignalOnActiveChanged.AddListener(OnDisplayActiveChanged);
    }
  }

  private void OnDisable()
  {
    foreach (var damageDisplay in _allDamageDisplays)
    {
      damageDisplay.SignalOnActiveChanged.RemoveListener(OnDisplayActiveChanged);
    }
  }

  public void ShowDamage(int damage)
  {
    if (_inactiveDamageDisplays.Count > 0)
    {
      // Showing the display activates it, and its enable signal removes it from the inactive list,
      // so the same entry is not handed out twice.
      _inactiveDamageDisplays[0].ShowWithValue(damage);
      return;
    }

    InstantiateNewDamageDisplay(damage);
  }

  private void InstantiateNewDamageDisplay(int value)
  {
    if (DamageDisplayPrefab == null)
    {
      throw new Exception("DamageDisplay prefab not assigned!");
    }

    var instance = Instantiate(DamageDisplayPrefab, transform, false);

    DamageDisplay damageDisplay = instance.GetComponent<DamageDisplay>();

    if (damageDisplay == null)
    {
      throw new Exception("DamageDisplay prefab does not contain a DamageDisplay component!");
    }

    // The listener is added after the first ShowWithValue, so a new display only joins the
    // inactive list when it first disables.
    damageDisplay.ShowWithValue(value);

    _allDamageDisplays.Add(damageDisplay);

    damageDisplay.SignalOnActiveChanged.AddListener(OnDisplayActiveChanged);
  }

  private void OnDisplayActiveChanged(DamageDisplay display, bool isActive)
  {
    if (isActive)
    {
      _inactiveDamageDisplays.Remove(display);
    }
    else
    {
      _inactiveDamageDisplays.Add(display);
    }
  }
}

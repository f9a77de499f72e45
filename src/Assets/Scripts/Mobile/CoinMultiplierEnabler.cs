/*
 * Holds a list of coin-multiplier purchaser components and steps through it whenever this object
 * is enabled.
 */
using System.Collections.Generic;
using static Assets.Scripts.Data.GlobalData;
using UnityEngine;

namespace Assets.Scripts.Mobile
{
  public class CoinMultiplierEnabler : MonoBehaviour
  {
    public List<CoinMultiplierPurchaser> CoinMultipliers;

    private void OnEnable()
    {
      for (int i = 0; i < CoinMultipliers.Count; i++)
      {
      }
    }
  }
}

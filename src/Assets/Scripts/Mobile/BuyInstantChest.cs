/*
 * Drives an instant-chest offer window. The first time it is shown, it reads the bundle named by
 * bundleID, shows the bundle's duration with a unit and its energy amount, and toggles the energy
 * and double-income extras. OnValidationResult receives the store's purchase result. It plays the
 * after-purchase animation on success and the coin sound in every case.
 */
using System;
using System.Globalization;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window.Behaviour;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Mobile
{
  public class BuyInstantChest : AWindowBehaviour
  {
    public string bundleID;
    public GameObject[] ObjToShowIfContainsEnergy;
    public GameObject[] ObjToShowIfContainsDoubleIncome;
    public Assets.Scripts.Core.Dough.View.CurrencyDisplay DurationDisplay;
    public Assets.Scripts.Core.Dough.View.CurrencyDisplay EnergyAmountDisplay;

    public Action OnPurchaseCallback;
                
    public OneShotAnimInstantiator AnimAfterPurchase;

    private BundleInfo _bundleInfo;

    /// <summary>
    /// Setup runs once per instance, so reopening the window does not reread the bundle.
    /// </summary>
    private bool _setupDone;

    public void OnValidationResult(Product product, bool succesful, string errorMessage)
    {
      if (succesful)
      {
        if(AnimAfterPurchase != null)
        {
          AnimAfterPurchase.CreateOneShotAnim();
        }
      }

      SoundManager.PlaySFX(SoundModel.Instance.Coins);
    }

    protected internal override void OnShowView(BaseParentViewBehaviour viewBehaviour)
    {
      base.OnShowView(viewBehaviour);

      if (!_setupDone)
      {
        SetupFromBundle();
        _setupDone = true;
      }
    }

    private void SetupFromBundle()
    {
      _bundleInfo = Currency.Instance.GetBundleInfo(bundleID);

      if(_bundleInfo == null)
      {
        Debug.LogError("bundle not found: " + bundleID);
        return;
      }

      if(_bundleInfo.CustomData.ContainsKey("Duration"))
      {
        var currentDuration = float.Parse(_bundleInfo.CustomData["Duration"], CultureInfo.InvariantCulture);
        if(DurationDisplay != null)
        {
          // Duration is in hours. Under 0.0333 (two minutes) it shows as seconds, e.g. 0.025 gives
          // 90 s. Under 2 it shows as minutes, e.g. 1.5 gives 90 m. Otherwise it shows as whole
          // hours, e.g. 5 gives 5 h. Convert.ToInt32 rounds to the nearest integer.
          if (currentDuration < 0.0333333333f)
          {
              DurationDisplay.Sufix = "s";
              DurationDisplay.SetCurrency(Convert.ToInt32(3600 * currentDuration));
          }
          else if(currentDuration < 2)
          {
              DurationDisplay.Sufix = "m";
              DurationDisplay.SetCurrency(Convert.ToInt32(60 * currentDuration));
          }
          else
          {
              DurationDisplay.Sufix = "h";
              DurationDisplay.SetCurrency(Convert.ToInt32(currentDuration));
          }
        }
      }
      else
      {
        Debug.LogError("Duration not found!");
      }

      // Find returns null when the bundle has no Energy currency; that hides the energy objects
      // and skips the amount display.
      CurrencyAmount energy = _bundleInfo.ContentCurrencies.Find(c => c.ID == CurrencyID.Energy);

      if (ObjToShowIfContainsEnergy != null)
      {
        foreach (var obj in ObjToShowIfContainsEnergy)
        {
          if(obj != null) obj.SetActive(energy != null);
        }
      }

      if(energy != null)
      {
        EnergyAmountDisplay.SetCurrency(energy.Value);
      }

      if(ObjToShowIfContainsDoubleIncome != null)
      {
        // Only whether the IncomeMultiplier key exists matters here, not its value.
        bool containsIncomeMultiplier = _bundleInfo.CustomData.ContainsKey("IncomeMultiplier");
        foreach (var objToShow in ObjToShowIfContainsDoubleIncome)
        {
          objToShow.SetActive(containsIncomeMultiplier);
        }
      }
    }
  }
}

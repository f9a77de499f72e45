/*
 * Records a bought coin multiplier and swaps the purchase button for its bought state. OnEnable
 * shows the bought button when the saved multiplier already equals MultiplyBy. A completed
 * purchase stores MultiplyBy, saves it, plays the animation and sound, and dispatches the shared
 * CoinMultiplierBought signal. With HideAfterPurchase set, a coroutine then waits and may switch
 * to NewOffer.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile
{
  public class CoinMultiplierPurchaser : MonoBehaviour
  {
    public int MultiplyBy = 2;

    public bool ShowNewOfferAfterPurchase;
    public bool HideAfterPurchase;

    public GameObject NewOffer;

    [Space(5)]
    public OneShotAnimInstantiator AnimAfterPurchase;

    public Button RegularButton;
    public Button ButtonBought;

    private static strange.extensions.signal.impl.Signal _coinMultiplierBought;

    /// <summary>
    /// Created on first read, so every instance and listener shares one static signal.
    /// </summary>
    public static strange.extensions.signal.impl.Signal CoinMultiplierBought
    {
      get
      {
        if(_coinMultiplierBought == null)
        {
          _coinMultiplierBought = new strange.extensions.signal.impl.Signal();
        }

        return _coinMultiplierBought;
      }
    }

    private void OnEnable()
    {
      // Only an exact match counts; with MultiplyBy 2, a saved multiplier of 3 leaves the regular
      // button showing.
      if (ApplicationData.CoinsMultiplier == MultiplyBy)
      {
        if (RegularButton != null)
          RegularButton.gameObject.SetActive(false);

        if (ButtonBought != null)
          ButtonBought.gameObject.SetActive(true);
      }
    }

    public void CoinsMultiplyPurchaseComplete(Product product)
    {
      ApplicationData.CoinsMultiplier = MultiplyBy;
      ApplicationDS.Save();

      if(AnimAfterPurchase != null)
      {
        AnimAfterPurchase.CreateOneShotAnim();
      }

      if (RegularButton != null)
        RegularButton.gameObject.SetActive(false);

      if (ButtonBought != null)
        ButtonBought.gameObject.SetActive(true);

      CoinMultiplierBought.Dispatch();
      SoundManager.PlaySFX(SoundModel.Instance.Coins);

      if(HideAfterPurchase)
      {
        StartCoroutine(AfterPurchase());
      }
    }

    private IEnumerator AfterPurchase()
    {
      // Waits for the animation's length, or 1 second without one, in realtime so a zero time
      // scale does not stall it.
      float waitTime = AnimAfterPurchase != null ? AnimAfterPurchase.GetAnimationLength() : 1f;
      yield return new WaitForSecondsRealtime(waitTime);

      // Both conditions must hold; with HideAfterPurchase but no new offer, this object stays
      // active.
      if (ShowNewOfferAfterPurchase && NewOffer != null)
      {
        NewOffer.SetActive(true);
        gameObject.SetActive(false);
      }
    }
  }
}

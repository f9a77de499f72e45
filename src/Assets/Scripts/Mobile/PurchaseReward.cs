using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Analytics;
using Assets.ExternalAssets.DorlaVia.View.Window;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Mobile
{
	public class PurchaseReward : MonoBehaviour
	{
		public string bundleID;
		public CurrencyDisplay displayAmount;
		public bool OpenRewardWindowAfterPurchase = true;
		private CurrencyAmount _reward;

		public Action OnPurchaseCallback;
		public OneShotAnimInstantiator AnimAfterPurchase;

		private BundleInfo bundleInfo;

		public CurrencyAmount Reward{
			get{
				return _reward;
			}
			set{
				_reward = value;
				if (displayAmount) {
					displayAmount.SetCurrency (value);
				}
			}
		}

		void Start(){
			bundleInfo = Currency.Instance.GetBundleInfo(bundleID);
			SetUpByBundles ();
		}

		public void OnPurchaseComplete(Product product)
		{
			FirebaseManager.LogRealMoneyPurchase(product.definition.id); 
			string store = "unity";
			
			#if UNITY_ANDROID
			store = "android";
			#endif
			
			#if (UNITY_IOS &&  !UNITY_EDITOR)
			store = "ios";
			#endif 
			
			GlobalAnalytics.LogRealPayment("PurchaseReward",bundleID,bundleID,0,(int)product.metadata.localizedPrice,product.metadata.isoCurrencyCode, store);
			Singleton<PlayfabManager>.Instance.ValidatesStorePurchase(product);
			Currency.Instance.AddCurrencyLocal(Reward);
			if(AnimAfterPurchase != null)
			{
				AnimAfterPurchase.CreateOneShotAnim();
			}
			if (OpenRewardWindowAfterPurchase) {
				Singleton<WindowManager>.Instance.OpenWindow (WindowID.BoughtCurrencyWindow, WindowManager.GetParentWindowDetail (gameObject), new List<CurrencyAmount> () { Reward });
			}
			
			SoundManager.PlaySFX (SoundModel.Instance.Coins, false, 0f, Single.MaxValue, Single.MaxValue);
			
			if (OnPurchaseCallback != null) {
				OnPurchaseCallback();
			}
		}

		public void OnPurchaseCompleteWebGL(string itemId)
		{
			FirebaseManager.LogRealMoneyPurchase(itemId);
			Currency.Instance.AddCurrencyLocal(Reward);
			if(AnimAfterPurchase != null)
			{
				AnimAfterPurchase.CreateOneShotAnim();
			}

			SoundManager.PlaySFX (SoundModel.Instance.Coins, false, 0f, Single.MaxValue, Single.MaxValue);
		}

		private void SetUpByBundles(){
			if (bundleInfo == null) {
				Debug.LogError("Not load bundles");
				return;
			}

			if (bundleInfo.ContentCurrencies.Count == 1 && bundleInfo.ContentItems.Count == 0) {
				Reward = bundleInfo.ContentCurrencies[0];
			} else if (bundleInfo.ContentItems.Count == 1 && bundleInfo.ContentCurrencies.Count == 0) {
				if(bundleInfo.ContentItems.ContainsKey ("Shield")){
					Reward = CurrencyAmount.GetNew (CurrencyID.Shields, bundleInfo.ContentItems ["Shield"]);
				}
				else {
					Debug.LogError("Bundle try set items for bought");
				}
			}
			else {
				string popUp = " Try add multiple curenties to shop: ";
				foreach (CurrencyAmount amount in bundleInfo.ContentCurrencies) {
					popUp = popUp + amount.ID.ToString() + ", ";
				}
				foreach (var item in bundleInfo.ContentItems) {
					popUp = popUp + item.Key + ", ";
				}
				Debug.LogError(popUp);
			}
		}
	}
}

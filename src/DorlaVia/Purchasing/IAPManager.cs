/*
 * Wraps Unity IAP: it builds the store configuration from the default product catalog, receives
 * the store callbacks as the IStoreListener, and reports state to the UI through signals. A
 * purchase runs InitiatePurchase, then the store, then ProcessPurchase or OnPurchaseFailed. Each
 * of these routes the product to every APurchaseListener whose IsListeningToId matches, clears
 * CurrentPurchaseID and then dispatches the purchase result and a state change. CurrentPurchaseID
 * and RestoringTransactions act together as a lock: while either is set, new purchases and
 * restores are refused. Outside code calls ReportValidationResult once a receipt has been checked.
 */
using DorlaVia.Utils;
using PlayFab.Json;
using strange.extensions.signal.impl;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DorlaVia.Purchasing
{
	public class IAPManager : Singleton<IAPManager>, IStoreListener
	{
		/// <summary>
		/// Several listeners may match one product ID, and every matching one is called in list
		/// order.
		/// </summary>
		public List<APurchaseListener> PurchaseListeners;

		/// <summary>
		/// Assigned only in OnInitialized; before that, Initialized is false and the methods that
		/// need the controller return early.
		/// </summary>
		private IStoreController _controller;
		private IExtensionProvider _extensions;
		private ProductCatalog _catalog;

		public bool InitializeOnAwake = true;

		public bool Initialized
		{
			get;
			private set;
		}

		/// <summary>
		/// Set by a successful InitiatePurchase and cleared only when a success or failure arrives
		/// for that same product ID; a result for another product leaves it set.
		/// </summary>
		public string CurrentPurchaseID
		{
			get;
			private set;
		}

		public bool RestoringTransactions
		{
			get;
			private set;
		}

		/// <summary>
		/// The state signal fires after initialization and after every purchase start, success or
		/// failure; the other signals carry the product and its outcome.
		/// </summary>
		private Signal _onStateChange = new Signal();
		private Signal<string> _onInitiatingPurchase = new Signal<string>();
		private Signal<Product, bool, PurchaseFailureReason> _onPurchaseResult = new Signal<Product, bool, PurchaseFailureReason>();
		private Signal<Product, bool, string> _onValidationResult = new Signal<Product, bool, string>();

		public Signal OnStateChange
		{
			get { return _onStateChange; }
		}

		public Signal<string> OnInitiatingPurchase
		{
			get { return _onInitiatingPurchase; }
		}
		public Signal<Product, bool, PurchaseFailureReason> OnPurchaseResult
		{
			get { return _onPurchaseResult; }
		}

		public Signal<Product, bool, string> OnValidationResult
		{
			get
			{ return _onValidationResult; }
		}

		protected override void Awake()
		{
			base.Awake();

			// When this is off, other code must call InitializePurchasing before any purchase or
			// restore is accepted.
			if(InitializeOnAwake)
			{
				InitializePurchasing();
			}
			else
			{
				Debug.LogWarning("[IAPManager] Initialization in Awake method is turned off. Don't forget to initialize it when ready to process purchases (restoration of transacions might occur immediately after initialization on GooglePlay or other platforms)");
			}
		}

		/// <summary>
		/// Initialize purchasing
		/// </summary>
		public void InitializePurchasing()
		{
			if(Initialized)
			{
				Debug.LogWarning("[IAPManager] InitializePurchasing() - already initialized!");
				return;
			}

			// The catalog is kept so that HasProductInCatalog can search it later.
			_catalog = ProductCatalog.LoadDefaultCatalog();

			var module = StandardPurchasingModule.Instance();
			module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

			var builder = ConfigurationBuilder.Instance(module);
			PopulateConfigurationBuilder(ref builder, _catalog);

			// Initialization completes asynchronously, through OnInitialized or
			// OnInitializeFailed.
			UnityPurchasing.Initialize(this, builder);
		}

		/// <summary>
		/// Each valid catalog item becomes one product definition, with its payouts copied field by
		/// field; store-specific IDs are passed only when the item has at least one, otherwise ids
		/// stays null.
		/// </summary>
		private static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
		{
			foreach(ProductCatalogItem product in catalog.allValidProducts)
			{
				IDs ids = null;
				if(product.allStoreIDs.Count > 0)
				{
					ids = new IDs();
					foreach(var storeID in product.allStoreIDs)
					{
						ids.Add(storeID.id, storeID.store);
					}
				}

				var payouts = new List<PayoutDefinition>();
				foreach(var payout in product.Payouts)
				{
					payouts.Add(new PayoutDefinition(payout.typeString, payout.subtype, payout.quantity, payout.data));
				}

				builder.AddProduct(product.id, product.type, ids, payouts.ToArray());
			}
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			_controller = controller;
			_extensions = extensions;

			// Set before the dispatch so that state listeners already see Initialized as true.
			Initialized = true;

			Debug.Log("[IAPManager] Initialized");
			_onStateChange.Dispatch();
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// Only three reasons are logged, and any other value throws. Initialized stays false
			// in every case, so InitializePurchasing can be called again.
			switch(error)
			{
				case InitializationFailureReason.PurchasingUnavailable:
					Debug.LogError("[IAPManager] Initialization failed: PurchasingUnavailable - Probably disabled on device");
					break;
				case InitializationFailureReason.NoProductsAvailable:
					Debug.LogError("[IAPManager] Initialization failed: NoProductsAvailable");
					break;
				case InitializationFailureReason.AppNotKnown:
					Debug.LogError("[IAPManager] Initialization failed: AppNotKnown");
					break;
				default:
					throw new ArgumentOutOfRangeException("error", error, null);
			}
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			return ProcessPurchase(e.purchasedProduct);
		}

		/// <summary>
		/// Also reached from OnPurchaseFailed for duplicate transactions. It returns Complete if at
		/// least one matching listener returned Complete, otherwise Pending, which keeps the
		/// transaction open until ConfirmPendingPurchase. For example, two listeners returning
		/// Pending and Complete give Complete.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(Product product)
		{ 
			Debug.LogFormat("[IAPManager] ProcessPurchase for '{0}'\nAvailableToPurchase: {1}, HasReceipt: {2}\nTransactionID: {3}",
				product.definition.id, product.availableToPurchase, product.hasReceipt, product.transactionID
			);

			// Check if purchase was handled by any listener
			bool purchaseHandled = false;
			bool rewardFound = false;
			for(int i = 0; i < PurchaseListeners.Count; i++)
			{
				APurchaseListener listener = PurchaseListeners[i];
				if(listener.IsListeningToId(product.definition.id))
				{
					PurchaseProcessingResult processingResult = listener.ProcessPurchase(product);
					if(processingResult == PurchaseProcessingResult.Complete)
					{
						purchaseHandled = true;
					}

					// A matching listener counts as found even when it returned Pending.
					rewardFound = true;
				}
			}

			if(product.definition.id == CurrentPurchaseID)
				CurrentPurchaseID = null;

			// Always dispatched as a success with reason Unknown, whether or not any listener
			// handled or matched the product.
			_onPurchaseResult.Dispatch(product, true, PurchaseFailureReason.Unknown);
			_onStateChange.Dispatch();

			if(!rewardFound)
				Debug.LogErrorFormat("[IAPManager] Purchase not correctly processed for product \"{0}\". Add a PurchaseReward entry in a listener to IAPManager", product.definition.id);

			return purchaseHandled ? PurchaseProcessingResult.Complete : PurchaseProcessingResult.Pending;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			// Only log warnings, not errors, for simple things like a canceled purchase
			if(reason == PurchaseFailureReason.UserCancelled || reason == PurchaseFailureReason.PaymentDeclined || reason == PurchaseFailureReason.PurchasingUnavailable)
				Debug.LogWarningFormat("[IAPManager] OnPurchaseFailed for '{0}' Reason:{1}\nAvailableToPurchase: {2}, HasReceipt: {3}\nTransactionID: {4}",
					product.definition.id, reason.ToString(), product.availableToPurchase, product.hasReceipt, product.transactionID
				);
			else
				Debug.LogErrorFormat("[IAPManager] OnPurchaseFailed for '{0}' Reason:{1}\nAvailableToPurchase: {2}, HasReceipt: {3}\nTransactionID: {4}",
					product.definition.id, reason.ToString(), product.availableToPurchase, product.hasReceipt, product.transactionID
				);

			// If it's a duplicate call ProcessPurchase
			if(reason == PurchaseFailureReason.DuplicateTransaction)
			{
				// A duplicate is treated as a purchase to process, so listeners and signals never
				// see it as a failure.
				Debug.LogWarningFormat("[IAPManager] Duplicate transaction error - calling ProcessPurchase to try to consume it");
				ProcessPurchase(product);
				return;
			}

			bool listenerFound = false;

			for(int i = 0; i < PurchaseListeners.Count; i++)
			{
				APurchaseListener listener = PurchaseListeners[i];
				if(listener.IsListeningToId(product.definition.id))
				{
					listener.OnPurchaseFailed(product, reason);
					listenerFound = true;
				}
			}

			// Cleared only for the product being bought; a failure for any other product keeps the
			// lock.
			if(product.definition.id == CurrentPurchaseID)
				CurrentPurchaseID = null;

			_onPurchaseResult.Dispatch(product, false, reason);
			_onStateChange.Dispatch();

			if(!listenerFound)
				Debug.LogErrorFormat("[IAPManager] Failed Purchase not correctly processed for product \"{0}\". Add a PurchaseReward entry in a listener to IAPManager", product.definition.id);
		}

		/// <summary>
		/// Confirming removes the pending transaction from the store. Besides validated receipts,
		/// the error messages ReceiptAlreadyUsed and InvalidReceipt are confirmed too, and any
		/// other message leaves the purchase pending. The validation signal always fires with the
		/// original flag, so listeners still receive false for the two confirmed error cases.
		/// </summary>
		public void ReportValidationResult(Product product, bool validated, string errorMessage)
		{
			if(validated)
			{
				// Purchase is valid - Notify purcher and confirm with Unity IAP
				Debug.LogFormat("[IAPManager] Product '{0}' has been validated - Confirming pending purchase with Unity IAP", product.definition.id);
				_controller.ConfirmPendingPurchase(product);
			}
			else
			{
				Debug.LogWarningFormat("[IAPManager] Product '{0}' has NOT been VALIDATED - Reason: {1}", product.definition.id, errorMessage);

				if(errorMessage == "ReceiptAlreadyUsed") // If it's an android code "already purchased" treat it as valid, consume it and notify
				{
					Debug.LogWarningFormat("[IAPManager] Product '{0}' - confirming pending purchase after '{1}' error", product.definition.id, errorMessage);
					_controller.ConfirmPendingPurchase(product);
				}
				else if(errorMessage == "InvalidReceipt")
				{
					Debug.LogWarningFormat("[IAPManager] Product '{0}' - confirming pending purchase after '{1}' error", product.definition.id, errorMessage);
					_controller.ConfirmPendingPurchase(product);
				}
				else
				{
					// It's invalid and it's not ReceiptAlreadyUsed so 
					// do not confirm it - it will resent on next initialization and validation will be tried again
					Debug.LogWarningFormat("[IAPManager] Product '{0}' - NOT confirming pending purchase after '{1}' error", product.definition.id, errorMessage);
				}
			}

			// Report to game systems that purchase is validated (so content is delivered to purchaser)
			_onValidationResult.Dispatch(product, validated, errorMessage);
		}

		/// <summary>
		/// Needs Initialized even though the catalog loads earlier. It searches allProducts, so it
		/// also finds items that allValidProducts left out of the store configuration.
		/// </summary>
		public bool HasProductInCatalog(string productID)
		{
			if(!Initialized)
			{
				Debug.LogWarning("[IAPManager] HasProductInCatalog - Purchasing is not initialized!");
				return false;
			}

			if(_catalog == null)
			{
				Debug.LogWarning("[IAPManager] HasProductInCatalog - Catalog not initialized");
				return false;
			}

			foreach(ProductCatalogItem product in _catalog.allProducts)
			{
				if(product.id == productID)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Returns null when not initialized, when the ID is null or empty, or when the controller
		/// has no product with that ID.
		/// </summary>
		public Product GetProduct(string productID)
		{
			if(!Initialized)
			{
				Debug.LogWarning("[IAPManager] HasProductInCatalog - Purchasing is not initialized!");
				return null;
			}

			if(_controller != null && _controller.products != null && !string.IsNullOrEmpty(productID))
				return _controller.products.WithID(productID);

			return null;
		}

		/// <summary>
		/// Initiate purchase request
		/// </summary>
		/// <param name="productID">ID of the product to purchase</param>
		public bool InitiatePurchase(string productID)
		{
			// Returns false without side effects if purchasing is uninitialized, another purchase
			// or a restore is running, or there is no controller; true means the request was
			// handed to the store, not that it succeeded.
			if(!Initialized)
			{
				Debug.LogWarning("[IAPManager] RestoreTransactions - Purchasing is not initialized!");
				return false;
			}

			if(CurrentPurchaseID != null)
			{
				Debug.LogWarningFormat("[IAPManager] InitiatePurchase for '{0}' - Another purchase is in progress! '{1}'", productID, CurrentPurchaseID);
				return false;
			}

			if(RestoringTransactions)
			{
				Debug.LogWarningFormat("[IAPManager] InitiatePurchase for '{0}' - Restoring transactions - can't purchase item!", productID);
				return false;
			}

			if(_controller == null)
			{
				Debug.LogError("[IAPManager] Purchase failed because Purchasing was not initialized correctly");
				return false;
			}

			// The lock is taken before the store call, so it is already in place when any result
			// callback tries to clear it.
			CurrentPurchaseID = productID;

			_onInitiatingPurchase.Dispatch(productID);
			_controller.InitiatePurchase(productID);

			// Matching listeners are told after the OnInitiatingPurchase signal and after the
			// store request.
			for(int i = 0; i < PurchaseListeners.Count; i++)
			{
				APurchaseListener listener = PurchaseListeners[i];
				if(listener.IsListeningToId(productID))
					listener.OnPurchaseInitiated(productID);
			}

			_onStateChange.Dispatch();

			return true;
		}

		public void RestoreTransactions()
		{
			if(!Initialized)
			{
				Debug.LogWarning("[IAPManager] RestoreTransactions - Purchasing is not initialized!");
				return;
			}

			if(CurrentPurchaseID != null)
			{
				Debug.LogWarningFormat("[IAPManager] RestoreTransactions - Item purchase is in progress: '{0}' - can't restore transactions", CurrentPurchaseID);
				return;
			}

			if(RestoringTransactions)
			{
				Debug.LogWarning("[IAPManager] Already Restoring Transactions");
				return;
			}

			// Set before the platform check; the same lock that InitiatePurchase tests.
			RestoringTransactions = true;

			Debug.Log("[IAPManager] Restoring transactions...");
			// Only call RestoreTransactions on iOS / OSX platforms.
			// If you need restoration funcitonality on other store platforms, follow the implementation below
			if(Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer ||
				Application.platform == RuntimePlatform.tvOS)
			{
				// RestoreTransactions is a simple call which can subscribe to get a callback on the restore process.
				_extensions.GetExtension<IAppleExtensions>().RestoreTransactions(OnTransactionsRestored);
			}
			else
			{
				// Other platforms get no restore call here, so the flag is cleared at once and no
				// callback follows.
				RestoringTransactions = false;
			}
		}
		/// <summary>
		/// Callback from the Apple extension; the flag is cleared whether the restore succeeded or
		/// not.
		/// </summary>
		private void OnTransactionsRestored(bool success)
		{
			RestoringTransactions = false;

			Debug.Log("[IAPManager] Transactions restored " + success);
		}

		/// <summary>
		/// Reads a receipt nested three levels deep: its Payload is a JSON string whose json field
		/// is JSON again, holding purchaseTime. If any level is missing, the output is -1 and the
		/// result false.
		/// </summary>
		public static bool ExtractPurchaseTime(Product product, out long purchaseTime)
		{
			if(product != null && product.hasReceipt)
			{
				JsonObject obj = JsonWrapper.DeserializeObject<JsonObject>(product.receipt);
				object payload;
				if(obj.TryGetValue("Payload", out payload))
				{
					if(payload is string)
					{
						JsonObject otherObj = JsonWrapper.DeserializeObject<JsonObject>((string)payload);
						object json;
						if(otherObj.TryGetValue("json", out json))
						{
							JsonObject otherObj2 = JsonWrapper.DeserializeObject<JsonObject>((string)json);
							if(otherObj2.ContainsKey("purchaseTime"))
							{
								// Convert.ToInt64 accepts the value whether the parser produced a
								// number or a numeric string.
								purchaseTime = Convert.ToInt64(otherObj2["purchaseTime"]);
								return true;
							}
						}

						purchaseTime = -1;
						return false;
					}
				}
			}

			purchaseTime = -1;
			return false;
		}
	}
}

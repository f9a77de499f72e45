/*
 * Game-specific Currency subclass that holds the configured chests and a coin multiplier timer,
 * and adds its own lazily resolved singleton, SoccerInstance. GetChest does a linear search and
 * returns the first chest whose ChestID matches, or null if there is none. The overload that takes
 * a ChestSecondaryID returns the chest with both IDs, or else the first chest with that ChestID.
 * Awake resolves the singleton before base initialisation runs.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Timer;
using UnityEngine;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// Gmae specific currency initialization.
    /// </summary>
    public class SoccerCurrency : Currency
    {
        public static string CoinMultiplierTimerID = "coinMultiplierTimer";

        public Chest[] Chests;  // Add chests HERE
        public TimerController CoinMultiplierTimer;
        
        public Chest GetChest(ChestID chestID)
        {
            for (int i = 0; i < Chests.Length; i++)
            {
                Chest actualChest = Chests[i];
                if (actualChest.ChestID == chestID)
                {
                    return actualChest;
                }
            }
			
			return null;
		}
        
        public Chest GetChest(ChestID chestID, ChestSecondaryID secondaryID)
        {
            Chest firstWithChestID = null;
            for (int i = 0; i < Chests.Length; i++)
            {
                Chest actualChest = Chests[i];
                if (actualChest.ChestID == chestID)
                {
                    if (actualChest.SecondaryID == secondaryID)
                    {
                        return actualChest;
                    }
                    if (firstWithChestID == null)
                    {
                        firstWithChestID = actualChest;
                    }
                }
            }
			
			return firstWithChestID;
		}
        
        protected override string GetDataStorageSaveName { get { return "crc"; } }
		
		private static SoccerCurrency _instance;
		
  
		/// <summary>
		/// Once the quitting flag is set, this returns null. Otherwise, under the lock, it adopts a
		/// scene instance or creates a new GameObject, adds the "(singleton)" name prefix once and
		/// keeps the object across scene loads. If more than one instance exists, it logs an error
		/// and returns the found one without marking it persistent.
		/// </summary>
		public static SoccerCurrency SoccerInstance
		{
			get {
				if (_applicationIsQuitting) {
					Debug.LogWarningFormat("[Singleton] Instance '{0}' already destroyed on application quit."
						+ " Won't create again - returning null.", typeof(SoccerCurrency).Name);
					return null;
				}

				lock(_lock)
				{
					if (_instance == null) {
						_instance = (SoccerCurrency) FindObjectOfType(typeof(SoccerCurrency));
  
						if ( FindObjectsOfType(typeof(SoccerCurrency)).Length > 1 ) {
							Debug.LogError("[Singleton] Something went really wrong" +
								" - there should never be more than 1 singleton!" +
								" Reopenning the scene might fix it.");
							return _instance;
						}
  
						if (_instance == null) {
							GameObject singleton = new GameObject();
							_instance = singleton.AddComponent<SoccerCurrency>();
							singleton.name = "(singleton) "+ typeof(SoccerCurrency).Name;
  
							DontDestroyOnLoad(_instance.gameObject);
						} else {
							if (!_instance.gameObject.name.Contains("(singleton)"))
							{
								_instance.gameObject.name = "(singleton) " + _instance.gameObject.name;
							}
							DontDestroyOnLoad(_instance.gameObject);
						}
					}
  
					return _instance;
				}
			}
		}

		private static readonly object _lock = new object();       
        
		protected override void Awake()
		{
			// The instance is resolved through the accessor, so the static reference exists before
			// base Awake runs. With several instances, it may resolve to a different one than
			// this.
			_instance = SoccerInstance;
			base.Awake();
		}
		
		/// <summary>
		/// The flag is static and is set by any destruction of this component, not only on quit;
		/// after that, SoccerInstance returns null for the rest of the run.
		/// </summary>
		public void OnDestroy() {
			_applicationIsQuitting = true;
		}
		private static bool _applicationIsQuitting = false;
    }
}

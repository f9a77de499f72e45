/*
 * Supplies how many shields a player may use in a match and keeps a CurrencyController display in
 * step with that number. In Currency mode the count is the owned shield currency, capped by
 * MaxShields, minus the shields used so far. Using a shield only raises UsedShields, and
 * PayForUsed spends the currency later. In PresetValue mode the count is a plain number that
 * UseShield decrements. Every change ends in UpdateValue, which pushes Shields to the controller.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using DorlaVia.Utils;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Objects.PowerUp
{
    [Serializable]
    public class ShieldDataProvider
    {
        public enum ProviderType
        {
            Currency,
            PresetValue
        }

        /// <summary>
        /// On load Unity writes this field directly and does not call SetType, so the controller is
        /// configured only when Type is assigned through the property.
        /// </summary>
        [SerializeField]
        private ProviderType _type;
        public ProviderType Type
        {
            get { return _type; }
            set { SetType(value); }
        }

        public CurrencyController CurrencyController;

        [Header("Currency Settings")]
        public CurrencyID CurrencyID = CurrencyID.Shields;

        private int _maxShields;
        public int MaxShields
        {
            get { return _maxShields; }
            set
            {
                _maxShields = value;
                UpdateValue();
            }
        }

        private int _usedShields;
        public int UsedShields
        {
            get { return _usedShields; }
            set
            {
                _usedShields = value;
                UpdateValue();
            }
        }

        /// <summary>
        /// Example in Currency mode: MaxShields 5, UsedShields 2 and owned currency 4 give min(5-2,
        /// 4-2) = 2, then min(5, 2) = 2. When the owned currency is below UsedShields the result is
        /// negative, and UseShield treats that as none left.
        /// </summary>
        public long Shields
        {
            get
            {
                if (Type == ProviderType.Currency)
                {
                    //how many we can show max
                    int shieldsMax = _maxShields - _usedShields;
                    //how many we have
                    int shieldsCountHve = (int)Currency.Instance.GetCurrency(CurrencyID) - _usedShields;
                    //take the lesser one
                    shieldsMax = Mathf.Min(shieldsCountHve, shieldsMax);
                    
                    return MathHelper.Min(_maxShields, shieldsMax);
                }
                else
                    return _presetValue;
            }
        }

        private long _presetValue;
        public long PresetValue
        {
            set
            {
                _presetValue = value;
                UpdateValue();
            }
        }

        /// <summary>
        /// Returns false and changes nothing when no shield is left. In Currency mode this does not
        /// touch the currency; it only counts the shield as used.
        /// </summary>
        public bool UseShield()
        {
            if (Type == ProviderType.Currency)
            {
                if (Shields > 0)
                {
                    _usedShields++;
                    UpdateValue();
                    return true;
                }
            }
            else
            {
                if (_presetValue > 0)
                {
                    _presetValue--;
                    UpdateValue();
                    return true;
                }
            }
            return false;
        }

        public void RefillShield()
        {
            _usedShields = 0;
            _presetValue = 5;
            UpdateValue();
        }

        public void UpdateValue()
        {
            if (CurrencyController != null)
                CurrencyController.SetCurrency(CurrencyID, Shields);
        }

        /// <summary>
        /// Owned shields capped at MaxShields, so 3 owned with a cap of 5 gives 3. UsedShields is
        /// not subtracted here.
        /// </summary>
        public int GetShieldRefillNum()
        {
            return (int)MathHelper.Min(_maxShields, Currency.Instance.GetCurrency(CurrencyID));
        }

        /// <summary>
        /// Both modes turn off the controller's automatic updates, so it shows only what
        /// SetCurrency pushes. Currency mode also points the controller at the shield currency.
        /// </summary>
        private void SetType(ProviderType type)
        {
            _type = type;

            if (_type == ProviderType.PresetValue)
            {
                if (CurrencyController != null)
                {
                    CurrencyController.AutoUpdate = false;
                    CurrencyController.SetCurrency(CurrencyID, Shields);
                }
            }
            else
            {
                if (CurrencyController != null)
                {
                    CurrencyController.CurrencyID = CurrencyID.Shields;
                    CurrencyController.AutoUpdate = false;
                    CurrencyController.SetCurrency(CurrencyID, Shields);
                }
            }
        }

        /// <summary>
        /// Pays for the shields that were used this match
        /// </summary>
        internal void PayForUsed()
        {
            if(Type == ProviderType.Currency)
                Currency.Instance.SpendCurrency(CurrencyID, UsedShields);
        }
    }
}

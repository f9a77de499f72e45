/*
 * A plain serializable record for a subscription offer. Equals gives value equality over all five
 * fields, comparing Currency by ordinal string equality; a null or a different type compares
 * unequal.
 */
using System;

namespace Assets.Scripts.Data.Subscriptions
{
    [Serializable]
    public class SubscriptionDefinition
    {
        public int NumOfDays;
        public string Currency;
        public int AmountPerDay;
        public int ValueTimes;
        public uint Cost;

        public override bool Equals(object obj)
        {
            SubscriptionDefinition objDef = obj as SubscriptionDefinition;
            if (objDef == null) return false;
            return objDef.NumOfDays == NumOfDays && objDef.Currency == Currency && objDef.AmountPerDay == AmountPerDay
                   && objDef.ValueTimes == ValueTimes && objDef.Cost == Cost;
        }
    }
}

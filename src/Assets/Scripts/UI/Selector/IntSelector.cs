using System;
using Assets.Scripts.Utils.SerializableVariables;
using UnityEngine;

namespace Assets.Scripts.UI.Selector
{
    /// <summary>
    /// Takes its values from a serialized int list asset.
    /// </summary>
    [Serializable]
    public class IntSelector : Selector<int>
    {
        [SerializeField]
        private ListReferenceInt valueList;

        private void Awake()
        {
            if(valueList != null)
            {
                // An unassigned list leaves valuesSource null, and selection then fails.
                valuesSource = valueList;
            }
        }
    }
}

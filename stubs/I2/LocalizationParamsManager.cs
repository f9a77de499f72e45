// Stand-in for I2 Localization's LocalizationParamsManager (I2.Loc): named values that replace the
// {[NAME]} placeholders in the translation of the Localize on the same object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LocalizationParamsManager : MonoBehaviour
    {
        [Serializable]
        public struct ParamValue
        {
            public string Name;
            public string Value;
        }

        [SerializeField]
        public List<ParamValue> _Params = new List<ParamValue>();

        /// <summary>Sets (or adds) the value; with <paramref name="localize"/> the Localize on this object is updated at once.</summary>
        public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
        {
            if (_Params == null)
            {
                _Params = new List<ParamValue>();
            }
            int index = _Params.FindIndex(p => p.Name == ParamName);
            var value = new ParamValue { Name = ParamName, Value = ParamValue };
            if (index >= 0)
            {
                _Params[index] = value;
            }
            else
            {
                _Params.Add(value);
            }
            if (localize)
            {
                Localize target = GetComponent<Localize>();
                if (target != null)
                {
                    target.OnLocalize(true);
                }
            }
        }

        /// <summary>The text with each {[NAME]} replaced by its value.</summary>
        internal string Apply(string text)
        {
            if (string.IsNullOrEmpty(text) || _Params == null)
            {
                return text;
            }
            foreach (ParamValue param in _Params)
            {
                if (!string.IsNullOrEmpty(param.Name))
                {
                    text = text.Replace("{[" + param.Name + "]}", param.Value ?? "");
                }
            }
            return text;
        }
    }
}

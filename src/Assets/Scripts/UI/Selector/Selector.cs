using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils.SerializableVariables;
using strange.extensions.signal.impl;

namespace Assets.Scripts.UI.Selector
{
    /// <summary>
    /// Picker that steps through a list with prev and next arrows. It can wrap around, and it
    /// signals both the index and the value.
    /// </summary>
    [Serializable]
    public class Selector<T> : MonoBehaviour
    {
        [Header("References")]
        public Button ButtonPrev;
        public Button ButtonNext;

        [Header("Setup")]
        protected ListReference<T> valuesSource;
        public List<T> Values { get { if (valuesSource == null) { return null; } return valuesSource.List; } }
        public int DefaultIndex;
        public bool bCycleValues;

        private Signal<int> _onSelectedIndexChanged = new Signal<int>();
        public Signal<int> OnSelectedIndexChanged { get { return _onSelectedIndexChanged; } }

        private Signal<T> _onSelectedValueChanged = new Signal<T>();
        public Signal<T> OnSelectedValueChanged { get { return _onSelectedValueChanged; } }

        private int _selectedIndex;
        /// <summary>
        /// Setting the same index does nothing, which avoids duplicate signals.
        /// </summary>
        public int SelectedIndex { get { return _selectedIndex; } set { if (value != _selectedIndex) { SetSelectedIndex(value); } } }

        public T SelectedValue { get { if (Values == null || Values.Count == 0) { return default(T); } return valuesSource.List[SelectedIndex]; } }

        private bool _bListenersRegistered;

        private void Start()
        {
            // Always dispatches the default selection, so listeners get an initial value.
            SetSelectedIndex(DefaultIndex);
            RefreshButtonsState();
        }

        private void OnEnable()
        {
            // The flag keeps listeners from being added twice when the object is enabled more than
            // once.
            if (!_bListenersRegistered)
            {
                if (ButtonPrev != null)
                    ButtonPrev.onClick.AddListener(OnButtonPrevPressed);
                if (ButtonNext != null)
                    ButtonNext.onClick.AddListener(OnButtonNextPressed);
                _bListenersRegistered = true;
            }
        }

        private void OnDisable()
        {
            if (_bListenersRegistered)
            {
                if (ButtonPrev != null)
                    ButtonPrev.onClick.RemoveListener(OnButtonPrevPressed);
                if (ButtonNext != null)
                    ButtonNext.onClick.RemoveListener(OnButtonNextPressed);
                _bListenersRegistered = false;
            }
        }

        private void OnButtonPrevPressed()
        {
            SetSelectedIndex(SelectedIndex - 1);
        }

        private void OnButtonNextPressed()
        {
            SetSelectedIndex(SelectedIndex + 1);
        }

        public void SetSelectedIndex(int value)
        {
            // The error is only logged. With a null list, the next line throws, and with an empty
            // list the modulo divides by zero.
            if (Values == null || Values.Count < 1)
            {
                Debug.LogError("Selector values not assigned!");
            }
            // This wraps into the range from 0 to Count - 1 for negative values too. With Count 5,
            // -1 becomes 4 and 5 becomes 0.
            int normalizedIndex = ((value % Values.Count) + Values.Count) % Values.Count;
            _selectedIndex = normalizedIndex;
            RefreshButtonsState();
            OnSelectedIndexChanged.Dispatch(SelectedIndex);
            OnSelectedValueChanged.Dispatch(SelectedValue);
        }

        private void RefreshButtonsState()
        {
            if (Values == null || Values.Count < 1)
            {
                ButtonPrev.interactable = false;
                ButtonNext.interactable = false;
            }
            // Without cycling, the buttons turn off at the ends, so the wrap above only happens
            // through direct calls.
            ButtonPrev.interactable = bCycleValues || _selectedIndex != 0;
            ButtonNext.interactable = bCycleValues || _selectedIndex != Values.Count - 1;
        }
    }
}

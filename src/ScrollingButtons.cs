/*
 * Previous and next buttons step an index through ItemsCount items, stopping at both ends, or
 * wrapping around when IsCycling is set. Every accepted change refreshes which buttons can be
 * pressed and dispatches the new index through SignalOnIndexChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using strange.extensions.signal.impl;

public class ScrollingButtons : MonoBehaviour
{
    public int ItemsCount;

    public bool IsCycling = false;

    private int _currentIndex = 0;

    /// <summary>
    /// Vrati aktualni index
    /// </summary>
    public int CurrentIndex
    {
        get { return _currentIndex; }
        set { SetCurrentIndex (value); }
    }

    public Button ButtonPrev, ButtonNext;

    public TextMeshProUGUI displayedText;

    private readonly Signal<int> _signalOnIndexChanged = new Signal<int>();

    /// <summary>
    /// Ushly signal dispatch, pokud se zmeni aktualni index, preda novou hodnotu aktualniho indexu
    /// </summary>
    public Signal<int> SignalOnIndexChanged
    {
        get { return _signalOnIndexChanged; }
    }

    private void Start()
    {
        RefreshButtons();
    }

    private void OnEnable()
    {
        if (ButtonPrev)
        {
            ButtonPrev.onClick.AddListener (LeftClick);
        }

        if (ButtonNext)
        {
            ButtonNext.onClick.AddListener (RightClick);
        }

        RefreshButtons();
    }

    private void OnDisable()
    {
        if (ButtonPrev != null)
        {
            // RemoveAllListeners drops every listener added from code, not only LeftClick and
            // RightClick.
            ButtonPrev.onClick.RemoveAllListeners();
        }

        if (ButtonNext != null)
        {
            ButtonNext.onClick.RemoveAllListeners();
        }
    }

    public void LeftClick()
    {
        SetCurrentIndex (_currentIndex - 1);
    }

    public void RightClick()
    {
        SetCurrentIndex (_currentIndex + 1);
    }

    private void SetCurrentIndex(int value)
    {
        // Setting the current value again does nothing and sends no signal, but a clamped value
        // that ends where it started is still dispatched.
        if (value == _currentIndex)
        {
            return;
        }

        if (IsCycling)
        {
            // Example with ItemsCount 4: left from 0 gives -1, and 4 + (-1 % 4) = 3; right from 3
            // gives 4 % 4 = 0. ItemsCount must be above zero here, since it is the divisor.
            if (value < 0)
            {
                _currentIndex = ItemsCount + (value % ItemsCount);
            }
            else
            {
                _currentIndex = value % ItemsCount;
            }
        }
        else
        {
            _currentIndex = Mathf.Clamp (value, 0, ItemsCount - 1);
        }

        RefreshButtons();
        SignalOnIndexChanged.Dispatch (CurrentIndex);
    }

    public void RefreshButtons()
    {
        if (ButtonPrev != null)
        {
            // In cycling mode both buttons stay usable; otherwise Prev is off at index 0 and Next
            // is off at ItemsCount - 1.
            ButtonPrev.interactable = IsCycling || _currentIndex != 0;
        }

        if (ButtonNext != null)
        {
            ButtonNext.interactable = IsCycling || !(_currentIndex == ItemsCount - 1);
        }
    }
}

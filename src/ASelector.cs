using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base class for previous/next selectors. Subclasses supply the range and store the index; this
/// class clamps or wraps it and sets the button states.
/// </summary>
public abstract class ASelector : MonoBehaviour
{
	[Header("References")]
	[SerializeField]
	private Button ButtonPrev;

	[SerializeField]
	private Button ButtonNext;

	[SerializeField]
	private bool bCycleValues;

	/// <summary>
	/// Keeps button listeners added and removed in pairs, so a second registration never adds them
	/// twice.
	/// </summary>
	private bool _bListenersRegistered;

	public int SelectedIndex
	{
		get
		{
			return GetSelectedIndex();
		}
		// Assignments also pass through the clamp or wrap, then update the buttons.
		set
		{
			SetSelectedIndexInternal(value);
		}
	}

	public int MinIndex => GetMinIndex();

	public int MaxIndex => GetMaxIndex();

	protected abstract int GetMinIndex();

	protected abstract int GetMaxIndex();

	protected abstract int GetSelectedIndex();

	protected abstract void SetSelectedIndex(int index);

	protected virtual void OnEnable()
	{
		RegisterListeners();
		// Re-applies the stored index on enable, so it is brought into range and the buttons match
		// it.
		SetSelectedIndexInternal(GetSelectedIndex());
	}

	protected virtual void OnDisable()
	{
		UnregisterListeners();
	}

	private void RegisterListeners()
	{
		if (!_bListenersRegistered)
		{
			if (ButtonPrev != null)
			{
				ButtonPrev.onClick.AddListener(OnButtonPrevPressed);
			}
			if (ButtonNext != null)
			{
				ButtonNext.onClick.AddListener(OnButtonNextPressed);
			}
			_bListenersRegistered = true;
		}
	}

	private void UnregisterListeners()
	{
		if (_bListenersRegistered)
		{
			if (ButtonPrev != null)
			{
				ButtonPrev.onClick.RemoveListener(OnButtonPrevPressed);
			}
			if (ButtonNext != null)
			{
				ButtonNext.onClick.RemoveListener(OnButtonNextPressed);
			}
			_bListenersRegistered = false;
		}
	}

	private void OnButtonPrevPressed()
	{
		SetSelectedIndexInternal(SelectedIndex - 1);
	}

	private void OnButtonNextPressed()
	{
		SetSelectedIndexInternal(SelectedIndex + 1);
	}

	private void SetSelectedIndexInternal(int value)
	{
		if (!bCycleValues)
		{
			SetSelectedIndexClamped(value);
		}
		else
		{
			SetSelectedIndexMod(value);
		}
		RefreshButtonsState();
	}

	private void RefreshButtonsState()
	{
		if (ButtonPrev)
		{
			// When cycling, both buttons stay interactive; otherwise each is disabled at its end
			// of the range.
			ButtonPrev.interactable = bCycleValues || SelectedIndex != MinIndex;
		}
		if (ButtonNext)
		{
			ButtonNext.interactable = bCycleValues || SelectedIndex != MaxIndex;
		}
	}

	private void SetSelectedIndexClamped(int value)
	{
		int min = GetMinIndex();
		int max = GetMaxIndex();
		int selectedIndex = Mathf.Clamp(value, min, max);
		SetSelectedIndex(selectedIndex);
	}

	private void SetSelectedIndexMod(int value)
	{
		int minIndex = GetMinIndex();
		int maxIndex = GetMaxIndex();
		int rangeSize = maxIndex - minIndex + 1;
		// Adding rangeSize before % keeps the result non-negative for values up to one range below min.
		// With min 0 and max 4, -1 wraps to 4 and 5 wraps to 0.
		int selectedIndex = minIndex + (value - minIndex + rangeSize) % rangeSize;
		SetSelectedIndex(selectedIndex);
	}
}

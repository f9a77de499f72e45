/*
 * Picks one of several objects by index and shows it alongside a value handled by the
 * CardDeatailInfoDisplay base. Each setter clamps the index, activates the chosen object while
 * hiding the others, and forwards the value only when the chosen slot is assigned. A null slot
 * hides this object and every alternative. An empty array makes every setter do nothing.
 */
using UnityEngine;

public class CardDeatailInfoDisplaySwitchObject : CardDeatailInfoDisplay {

	public GameObject[] ObjectToSwitch;

	public void Set(int value, int objectIndex) {
		if (this.ObjectToSwitch.Length > 0) {
			// Clamp example with three objects: index 7 becomes 2 and -3 becomes 0.
			objectIndex = Mathf.Clamp(objectIndex, 0, this.ObjectToSwitch.Length - 1);
			if (this.SetObjectActive(objectIndex)) {
				this.Set(value);
			}
		}
	}

	public void SetPercent(int value, int objectIndex) {
		if (this.ObjectToSwitch.Length > 0) {
			objectIndex = Mathf.Clamp(objectIndex, 0, this.ObjectToSwitch.Length - 1);
			if (this.SetObjectActive(objectIndex)) {
				this.SetPercent(value);
			}
		}
	}

	public void SetPercent(string value, int objectIndex) {
		if (this.ObjectToSwitch.Length > 0) {
			objectIndex = Mathf.Clamp(objectIndex, 0, this.ObjectToSwitch.Length - 1);
			if (this.SetObjectActive(objectIndex)) {
				// The string is forwarded as given, so no "%" is added here.
				this.Set(value);
			}
		}
	}

	/// <summary>
	/// The index is used unclamped, so direct callers must keep it in range. This object is always
	/// switched along with the slot: hidden for a null slot, shown for an assigned one.
	/// </summary>
	public bool SetObjectActive(int objectIndex) {
		if (this.ObjectToSwitch[objectIndex] == null) {
			base.gameObject.SetActive(false);
			for (int i = 0; i < this.ObjectToSwitch.Length; i++) {
				if (this.ObjectToSwitch[i] != null) {
					this.ObjectToSwitch[i].gameObject.SetActive(false);
				}
			}
			return false;
		}
		base.gameObject.SetActive(true);
		// Null entries are skipped, so gaps in the array are allowed.
		for (int j = 0; j < this.ObjectToSwitch.Length; j++) {
			if (this.ObjectToSwitch[j] != null) {
				if (j != objectIndex) {
					this.ObjectToSwitch[j].gameObject.SetActive(false);
				}
				else {
					this.ObjectToSwitch[j].gameObject.SetActive(true);
				}
			}
		}
		return true;
	}
}

using System.Collections;
using TMPro;
using UnityEngine;

public class ErrorShow : MonoBehaviour
{
	public TextMeshProUGUI Log;

	public int DefaultSeconds = 5;

	private Coroutine hideRoutine;

	/// <summary>
	/// A value of -1 uses DefaultSeconds. Zero shows the message with no timed hide; any other
	/// value hides it after that many seconds.
	/// </summary>
	public void ShowErrorLog(string message, int seconds = -1)
	{
		if (!Log)
		{
			return;
		}
		if (seconds == -1)
		{
			seconds = DefaultSeconds;
		}
		if (hideRoutine != null)
		{
			StopCoroutine(hideRoutine);
			hideRoutine = null;
		}
		Log.text = message;
		if (seconds == 0)
		{
			Log.gameObject.SetActive(value: true);
		}
		else
		{
			// Any earlier hide coroutine was stopped above, so only this one hides the message.
			hideRoutine = StartCoroutine(ShowCorutine(seconds));
		}
	}

	private IEnumerator ShowCorutine(int seconds)
	{
		Log.gameObject.SetActive(value: true);
		yield return new WaitForSeconds(seconds);
		Log.gameObject.SetActive(value: false);
	}
}

using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class MessageDisplay : MonoBehaviour
	{
		public List<MessageData> Messages;

		public Localize MessageText;

		public void SetUpMessage(string key)
		{
			if (MessageText == null)
			{
				return;
			}
			// A null or empty key, or a key with no entry, hides the text. Only the first matching
			// entry's term is used, and the object is not re-activated here.
			if (key == null || key == string.Empty)
			{
				MessageText.gameObject.SetActive(value: false);
				return;
			}
			int messageIndex = Messages.FindIndex((MessageData x) => x.Key == key);
			if (messageIndex != -1)
			{
				MessageText.SetTerm(Messages[messageIndex].Term.Term);
			}
			else
			{
				MessageText.gameObject.SetActive(value: false);
			}
		}
	}
}

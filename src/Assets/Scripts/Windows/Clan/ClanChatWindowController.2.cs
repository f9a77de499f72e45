/*
 * Runs a clan chat window that polls the shared "Chat" file through ClanPlayFab and keeps a pooled
 * list of message rows in step with it. Opening the window shows a loading popup and requests the
 * chat. ShowWindow hooks the buttons, the input and the file-loaded event, and starts a coroutine
 * that calls GetChat every UpdateRate seconds while no transfer is running. Each load or upload
 * completion reads the raw JSON array string, and UpdateMessages reuses, creates or hides rows to
 * match it. Sending waits for any running transfer, writes "name/:/text" through UpdateChatFile
 * and listens for the upload event; HideWindow removes the listeners and stops polling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
	public class ClanChatWindowController : WindowControllerExtended
	{
		/// <summary>
		/// Seconds between chat polls.
		/// </summary>
		public float UpdateRate = 20;

		[Space(10)]
		public GameObject		EntryPrefab;
		public GameObject		LoadingPopup;
		public Transform		ChatRoot;
		public Button			ButtonClose;
		public Button			ButtonSend;
		public TextMeshProUGUI	Text;
		public TMP_InputField	Input;
		public ScrollRect		Scroll;

		/// <summary>
		/// Last raw JSON text of the Chat file; an empty string means no messages.
		/// </summary>
		string _rawString			= string.Empty;
		JsonArray				        _data;
		/// <summary>
		/// Rows reused across refreshes, where row i shows message i.
		/// </summary>
		List<ClanChatEntryDisplay>		_entries = new List<ClanChatEntryDisplay>();

		string _tempString			= string.Empty;

		Coroutine _refreshCor;

		protected internal override void PrepareToOpenWindow(object context)
		{
			ShowLoadingPopup();
			ClanPlayFab.Instance.GetChat();
			// Stays disabled until MessageChange sees non-empty input.
			ButtonSend.interactable = false;
		}

		protected internal override void ShowWindow()
		{
			base.ShowWindow();

			if (ButtonSend)
				ButtonSend.onClick.AddListener(SendMessage);

			if (ButtonClose) 
				ButtonClose.onClick.AddListener(OnCloseButtonClicked);

			if (ClanPlayFab.Instance)
				ClanPlayFab.Instance.OnFileLoaded.AddListener(LoadedFiles);

			if (Input)
				Input.onValueChanged.AddListener(MessageChange);

			// The handle is kept so HideWindow can stop polling.
			_refreshCor = StartCoroutine(UpdateChat(UpdateRate));
		}

		protected internal override void HideWindow()
		{
			base.HideWindow();

			if (ButtonSend)
				ButtonSend.onClick.RemoveListener(SendMessage);

			if (ButtonClose)
				ButtonClose.onClick.RemoveListener(OnCloseButtonClicked);

			if (ClanPlayFab.Instance)
				ClanPlayFab.Instance.OnFileLoaded.RemoveListener(LoadedFiles);

			// The upload listener is added only when sending, but it is removed here as well.
			if (ClanPlayFab.Instance)
				ClanPlayFab.Instance.OnFileUploaded.RemoveListener(Uploaded);

			if (Input)
				Input.onValueChanged.RemoveListener(MessageChange);

			if (_refreshCor != null)
				StopCoroutine(_refreshCor);
		}

		void MessageChange(string message)
		{
			if (!ButtonSend) return;
			ButtonSend.interactable = !(message == null || message == string.Empty);
		}

		void ShowLoadingPopup()
		{
			if (LoadingPopup)
				LoadingPopup.SetActive(true);
		}

		void HideLoadingPopup()
		{
			if (LoadingPopup)
				LoadingPopup.SetActive(false);
		}

		void OnCloseButtonClicked()
		{
			CloseWindow();
		}

		void LoadedFiles()
		{
			HideLoadingPopup();

			_rawString = ClanPlayFab.Instance.GetFiles("Chat");

			UpdateMessages();
		}

		void UpdateMessages()
		{
			// An empty string is treated as an empty array.
			if (_rawString != string.Empty)
			{
				try
				{
					_data = PlayFab.Json.JsonWrapper.DeserializeObject<JsonArray>(_rawString);
				}
				catch (System.Runtime.Serialization.SerializationException)
				{
					// On unparsable data polling stops and the rows are left as they are, so the
					// broken file is not fetched again.
					if (_refreshCor != null)
						StopCoroutine(_refreshCor);

					Debug.LogError("Clan chat broken, Data: " + _rawString);
					return;
				}
			}
			else
				_data = new JsonArray();

			for (var i = 0; i < _data.Count; i++)
			{
				if (i < _entries.Count)
				{
					// A pooled row that was destroyed elsewhere is replaced in the same slot.
					if (_entries[i] == null || _entries[i].gameObject == null)
					{
						var obj = Instantiate(EntryPrefab, ChatRoot);
						var cd = obj.GetComponent<ClanChatEntryDisplay>();

						if (cd != null)
						{
							_entries[i] = cd;
							cd.SetData(_data[i].ToString());
						}
						else
							Destroy(obj);
					}
					else
					{
						_entries[i].SetData(_data[i].ToString());
						_entries[i].gameObject.SetActive(true);
					}
				}
				else
				{
					var obj = Instantiate(EntryPrefab, ChatRoot);
					var cd = obj.GetComponent<ClanChatEntryDisplay>();

					if (cd != null)
					{
						_entries.Add(cd);
						cd.SetData(_data[i].ToString());
					}
					else
					{
						// If the prefab lacks the component, no further rows are created in this
						// pass.
						Destroy(obj);
						break;
					}
				}
			}

			// Extra rows are hidden rather than destroyed so later refreshes can reuse them.
			if (_data.Count < _entries.Count)
			{
				for (var i = _data.Count; i < _entries.Count; i++)
				{
					_entries[i].gameObject.SetActive(false);
				}
			}

			// Rebuilds the layout now so the content size is current before the scroll position is
			// checked.
			LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)ChatRoot);

			// Scrolls to the newest message after 0.1 seconds, but only when the view was already
			// within 5% of the bottom.
			if (Scroll && Mathf.Abs(Scroll.verticalNormalizedPosition) < 0.05)
				Invoke("Scrolling", 0.1f);
		}

		void Scrolling()
		{
			if (Scroll)
				Scroll.verticalNormalizedPosition = 0;
		}

		void SendMessage()
		{
			ShowLoadingPopup();
			StartCoroutine(SendMessageOnPosible());
		}

		IEnumerator SendMessageOnPosible()
		{
			// Waits one frame at a time until no upload or download is running.
			while (ClanPlayFab.Instance.IsUploadingOrDownloading)
				yield return null;

			// Uses the same separator that ClanChatEntryDisplay.SetData splits on.
			_tempString = PlayfabManager.Instance.PlayerName + "/:/" + Input.text;

			Input.text = string.Empty;

			ClanPlayFab.Instance.UpdateChatFile("Chat", _tempString);

			// The listener is registered once per window showing and removed in HideWindow.
			ClanPlayFab.Instance.OnFileUploaded.RemoveListener(Uploaded);
			ClanPlayFab.Instance.OnFileUploaded.AddListener(Uploaded);
		}

		void Uploaded()
		{
			HideLoadingPopup();

			_rawString = ClanPlayFab.Instance.GetFiles("Chat");

			UpdateMessages();
		}

		/// <summary>
		/// Appends a line to the raw chat JSON and keeps only the last 20 entries: with 20 stored,
		/// the new one makes 21 and RemoveRange(0, 1) drops the oldest. Empty input starts a new
		/// array.
		/// </summary>
		public static string AddLineToChatFile(string rawFileData, string newLine)
		{
			JsonArray data;

			if (rawFileData != string.Empty)
				data = PlayFab.Json.JsonWrapper.DeserializeObject<JsonArray>(rawFileData);
			else
				data = new JsonArray();

			data.Add(newLine);

			if (data.Count > 20)
				data.RemoveRange(0, data.Count - 20);

			return data.ToString();
		}

		IEnumerator UpdateChat(float rate)
		{
			while (true)
			{
				// Skips this poll while a transfer is running but still waits the full interval.
				if (!ClanPlayFab.Instance.IsUploadingOrDownloading)
					ClanPlayFab.Instance.GetChat();

				yield return new WaitForSeconds(rate);
			}
		}
	}
}

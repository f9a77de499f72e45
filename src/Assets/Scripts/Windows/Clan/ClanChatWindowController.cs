/*
 * Runs the clan chat window. Opening it asks the clan service for the chat file, and while it is
 * shown a coroutine asks again every UpdateRate seconds unless a transfer is already running. Each
 * load or upload callback reads the "Chat" file, parses it as a JSON array of "name/:/text"
 * strings, and maps item i to pooled entry i, creating, reusing or hiding entries as needed.
 * Sending waits for any running transfer, uploads the new line, and redraws from the file when the
 * upload callback fires.
 */
using System.Collections;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.Json;
using strange.extensions.signal.impl;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanChatEntryDisplay : MonoBehaviour
    {
        public TextMeshProUGUI TextPlayerName;
        public TextMeshProUGUI Text;
        public void OnEnable()
        {

        }

        public void OnDisable()
        {

        }

        public void SetData(string data)
        {
            // Splits a stored chat line at the "/:/" separator into player name and message; a
            // line without the separator changes nothing, and only the first two pieces are used.
            var words = data.Split(new[] { "/:/" }, System.StringSplitOptions.None);
            if (words.Length > 1)
                SetData(words[0], words[1]);
        }

        public void SetData(string name, string text)
        {
            TextPlayerName.text = name;
            Text.SetText(text);
            // The mesh must be rebuilt now so textInfo.lineCount reflects the new text; the height
            // is then 50 per line, so a three-line message gets a rect 150 units tall.
            Text.ForceMeshUpdate();
            var rectsize = Text.rectTransform.sizeDelta;
            rectsize.y = Text.textInfo.lineCount * 50;
            Text.rectTransform.sizeDelta = rectsize;
        }
    }

    public class ClanChatWindowController : WindowControllerExtended
    {
        [Space(10)]
        public GameObject EntryPrefab;
        public GameObject LoadingPopup;
        public Transform ChatRoot;
        public Button ButtonClose;
        public Button ButtonSend;
        public TextMeshProUGUI Text;
        public TMP_InputField Input;
        public ScrollRect Scroll;

        /// <summary>
        /// Last raw chat file text read from the clan service; empty means no messages yet.
        /// </summary>
        private string _rawString = string.Empty;
        private JsonArray _data;

        public float UpdateRate = 20;
        /// <summary>
        /// Pooled entry displays: entry i shows item i of the parsed array, and surplus entries are
        /// hidden rather than destroyed.
        /// </summary>
        private List<ClanChatEntryDisplay> _entries = new List<ClanChatEntryDisplay>();

        private Coroutine _refreshCor;
        private string _tempString = string.Empty;

        protected internal override void PrepareToOpenWindow(object context)
        {
            ShowLoadingPopup();
            ClanPlayFab.Instance.GetChat();
            // Sending stays disabled until the input holds text, as checked by MessageChange.
            ButtonSend.interactable = false;
        }

        protected internal override void ShowWindow()
        {
            base.ShowWindow();
            if (ButtonSend)
            {
                ButtonSend.onClick.AddListener(SendMessage);
            }
            if (ButtonClose)
            {
                ButtonClose.onClick.AddListener(OnCloseButtonClicked);
            }
            if(ClanPlayFab.Instance)
                ClanPlayFab.Instance.OnFileLoaded.AddListener(LoadedFiles);

            if(Input)
                Input.onValueChanged.AddListener(MessageChange);

            // Kept so HideWindow can stop the polling loop.
            _refreshCor = StartCoroutine(UpdateChat(UpdateRate));
        }

        protected internal override void HideWindow()
        {
            base.HideWindow();
            if (ButtonSend)
            {
                ButtonSend.onClick.RemoveListener(SendMessage);
            }
            if (ButtonClose)
            {
                ButtonClose.onClick.RemoveListener(OnCloseButtonClicked);
            }
            if (ClanPlayFab.Instance)
                ClanPlayFab.Instance.OnFileLoaded.RemoveListener(LoadedFiles);

            if (ClanPlayFab.Instance)
                ClanPlayFab.Instance.OnFileUploaded.RemoveListener(Uploaded);

            if(Input)
                Input.onValueChanged.RemoveListener(MessageChange);

            if (_refreshCor != null)
                StopCoroutine(_refreshCor);
        }


        private void MessageChange(string message)
        {
            if(ButtonSend)
                ButtonSend.interactable = !(message == null || message == string.Empty);
        }
        private void ShowLoadingPopup()
        {
            if (LoadingPopup)
            {
                LoadingPopup.SetActive(true);
            }
        }
        private void HideLoadingPopup()
        {
            if (LoadingPopup)
            {
                LoadingPopup.SetActive(false);
            }
        }


        private void OnCloseButtonClicked()
        {
            CloseWindow();
        }

        private void LoadedFiles()
        {
            HideLoadingPopup();
            _rawString = ClanPlayFab.Instance.GetFiles("Chat");
            UpdateMessages();
        }

        private void UpdateMessages()
        {
            // An empty file is treated as an empty chat rather than parsed.
            if (_rawString != string.Empty)
            {
                try
                {
                    _data = JsonWrapper.DeserializeObject<JsonArray>(_rawString);
                }
                catch (SerializationException)
                {
                    // On unparsable data polling stops, so the same file is not fetched and logged
                    // again every cycle; the entries on screen are left as they were.
                    if(_refreshCor != null)
                        StopCoroutine(_refreshCor);

                    Debug.LogError("Clan chat broken, Data: " + _rawString);
                    return;
                }
            }
            else
            {
                _data = new JsonArray();
            }
            for(int i = 0; i < _data.Count; i++)
            {
                if (_entries.Count > i)
                {
                    // A pooled slot whose object was destroyed is replaced with a new instance at
                    // the same index.
                    if (_entries[i] == null || _entries[i].gameObject == null)
                    {
                        var go = Instantiate(EntryPrefab, ChatRoot);
                        var script = go.GetComponent<ClanChatEntryDisplay>();
                        if(script != null)
                        {
                            _entries[i] = script;
                            script.SetData(_data[i].ToString());
                        }
                        else
                        {
                            Destroy(go);
                        }
                    }
                    else
                    {
                        _entries[i].SetData(_data[i].ToString());
                        _entries[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    var go = Instantiate(EntryPrefab, ChatRoot);
                    var script = go.GetComponent<ClanChatEntryDisplay>();
                    if (script != null)
                    {
                        _entries.Add(script);
                        script.SetData(_data[i].ToString());
                    }
                    else
                    {
                        // A prefab without the entry component cannot show messages, so appending
                        // stops at the first failure.
                        Destroy(go);
                        break;
                    }
                }
            }
            if(_data.Count < _entries.Count)
                for(int i = _data.Count; i < _entries.Count; i++)
                {
                    _entries[i].gameObject.SetActive(false);
                }

            // The layout is rebuilt at once so the content size includes the new entry heights
            // before the scroll position is checked.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)ChatRoot);

            // A vertical position of 0 is the bottom, so the view follows new messages only when
            // the user was within 5% of it, and scrolling back through older messages is left
            // alone; the jump happens 0.1 seconds later.
            if (Scroll && Mathf.Abs(Scroll.verticalNormalizedPosition) < 0.05)
                Invoke(nameof(Scrolling), 0.1f);
        }
        void Scrolling() 
        {
            if (Scroll)
                Scroll.verticalNormalizedPosition = 0;
        }

        private void SendMessage()
        {
            ShowLoadingPopup();
            StartCoroutine(SendMessageOnPosible());
        }

        IEnumerator SendMessageOnPosible()
        {
            // Waits for any running upload or download, since the clan service reports one busy
            // flag for both.
            while (ClanPlayFab.Instance.IsUploadingOrDownloading)
            { yield return null; }
            // Stored in the same "name/:/text" form that ClanChatEntryDisplay.SetData splits.
            _tempString = (PlayfabManager.Instance.PlayerName + "/:/" + Input.text);
            Input.text = string.Empty;
            ClanPlayFab.Instance.UpdateChatFile("Chat", _tempString);
            ClanPlayFab.Instance.OnFileUploaded.AddListener(Uploaded);
        }

        private void Uploaded()
        {
            HideLoadingPopup();
            _rawString = ClanPlayFab.Instance.GetFiles("Chat");
            UpdateMessages();
        }

        /// <summary>
        /// Appends a line to a chat file's JSON array and keeps only the newest 20: with 20 stored
        /// lines, adding one gives 21, and RemoveRange(0, 1) drops the oldest. An empty string
        /// starts a new array.
        /// </summary>
        public static string AddLineToChatFile(string rawFileData, string newLine)
        {
            JsonArray data;
            if (rawFileData != string.Empty)
            {
                data = JsonWrapper.DeserializeObject<JsonArray>(rawFileData);
            }
            else
            {
                data = new JsonArray();
            }
            data.Add(newLine);

            if(data.Count > 20)
            {
                data.RemoveRange(0, data.Count - 20);
            }
            return data.ToString();
        }

        IEnumerator UpdateChat(float rate)
        {
            while (true)
            {
                // A poll is skipped, not queued, while a transfer runs; the next try comes a full
                // period later.
                if (!ClanPlayFab.Instance.IsUploadingOrDownloading)
                {
                    ClanPlayFab.Instance.GetChat();
                }
                yield return new WaitForSeconds(rate);
            }
        }
    }
}

using System.Collections.Generic;
using Assets.Scripts.SoccerMatchManager;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen.Chat
{
    /// <summary>
    /// Class representing Chat Engine with Infrastructure for Chatting with AI and managing user/ai chat bubbles
    /// </summary>
    public class ChatEngine : MonoBehaviour
    {
        private Signal<int> _onPlayerChatMsgSent;

        /// <summary>
        /// Signal emits an integer value of simulated chat message.
        /// </summary>
        public Signal<int> OnPlayerChatMsgSent
        {
            get
            {
                // The signal is created lazily, so AIChatBot can subscribe in its own callbacks
                // regardless of component Awake order.
                return _onPlayerChatMsgSent ?? (_onPlayerChatMsgSent = new Signal<int>());
            }
        }
        
        /// <summary>
        /// Button opening chatting window
        /// </summary>
        public Button ChatButton;
        
        /// <summary>
        /// Chat window GO
        /// </summary>
        public GameObject ChatWindow;

        /// <summary>
        /// List of every chat bubble in chat window.
        /// Each element contains editable button to be clicked, with type of bubble with fields of emoticons or text
        /// </summary>
        public List<ChatBubbleContent> AvailableBubbles;
        
        [Space(5)]
        public ChatBubbleContent PlayerBubble;

        public ChatBubbleContent OpponentBubble;

        /// <summary>
        /// Bool to configure enabling of bubbles
        /// </summary>
        private bool _opened;

        /// <summary>
        /// Matchmanager used to get states of match and listen on signals
        /// </summary>
        [SerializeField] private MatchManager _matchManager;
        
        /// <summary>
        /// As in AIChatBot, a missing reference is logged and then found in the scene.
        /// </summary>
        private void Awake()
        {
            // check if match manager has been setted.
            if (_matchManager == null)
            {
                Debug.LogError("[ChatEngine] MatchManager reference not assigned!");
                _matchManager = FindObjectOfType<MatchManager>();
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            // prepare for starting of the match
            _matchManager.SignalOnSettingsApplied.AddListener(OnMatchSettingsApplied);
        }

        /// <summary>
        /// The listeners are wired once, so they are released at destroy and a disable keeps them.
        /// RemoveAllListeners also clears any listeners added to these buttons elsewhere, not only
        /// the lambdas added here.
        /// </summary>
        private void OnDestroy()
        {
            if (ChatButton)
            {
                ChatButton.onClick.RemoveListener(OpenChatWindow);
            }
            
            for (int i = 0; i < AvailableBubbles.Count; i++)
            {
                AvailableBubbles[i].Button.onClick.RemoveAllListeners();
            }
        }

        private void OnMatchSettingsApplied()
        {
            // The listener removes itself, so the bubble click handlers are wired only once per
            // component even if settings are applied again.
            _matchManager.SignalOnSettingsApplied.RemoveListener(OnMatchSettingsApplied);
            // modify, if tutorial is active, dont use chat at all
            if (_matchManager.Settings.IsTutorial)
            {
                if (ChatButton != null)
                {
                    ChatButton.gameObject.SetActive(false);
                }
                return;
            }
            
            // add the listener to the button to be able to call it always after display. (if this button exists)
            if (ChatButton)
            {
                ChatButton.onClick.AddListener(OpenChatWindow);
            }
            
            for (int i = 0; i < AvailableBubbles.Count; i++)
            {
                // Each lambda needs its own copy of the index. Capturing i directly would pass the
                // final loop value to every handler.
                int index = i;
                AvailableBubbles[i].Button.onClick.AddListener(() =>
                {
                    OnChatBubbleClick(index);
                });
            }
        }

        /// <summary>
        /// Event listener to news from players, setting of player bubble and sending of signal to other modules, that chat message was sent.
        /// </summary>
        /// <param name="index">Index of configured bubble to get text or emoticon from</param>
        private void OnChatBubbleClick(int index)
        {
            // The GameObject is activated before the content is set, so the bubble is live when
            // SetBubbleContent marks it as Showing.
            PlayerBubble.gameObject.SetActive(true);
            PlayerBubble.SetBubbleContent(AvailableBubbles[index], index);
            
            CloseChatWindow();
            
            // The dispatch comes last, so listeners see the chat window already closed and the
            // player bubble already filled.
            OnPlayerChatMsgSent.Dispatch(index);
        }

        /// <summary>
        /// Method to control, if current player bubble can be shown, if so chat window will be showed.
        /// </summary>
        private void OpenChatWindow()
        {
            // While the player's bubble is still showing, the window stays closed, which allows
            // one message at a time.
            if (!PlayerBubble.Showing)
            {
                _opened = true;
                ChatWindow.gameObject.SetActive(_opened);
            }
        }

        public void CloseChatWindow()
        {
            _opened = false;
            ChatWindow.gameObject.SetActive(_opened);
        }

        /// <summary>
        /// Method used by AI, to check if Opponent bubble can be shown, if so, method will obtain chat message 
        /// and set appropriate setting to ai bubble and show it.
        /// </summary>
        /// <param name="index">Index of message from AvailableBubbles collection</param>
        public void ObtainChatMessage(int index)
        {
            if (!OpponentBubble.Showing)
            {
                OpponentBubble.SetBubbleContent(AvailableBubbles[index], index);
                OpponentBubble.gameObject.SetActive(true);
            }
        }
    }
}

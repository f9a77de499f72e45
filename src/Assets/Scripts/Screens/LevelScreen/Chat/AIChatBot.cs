using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AI;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LevelScreen.Chat;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Screens.LevelScreen.Chat
{
    /// <summary>
    /// Class responsible for AI chatbot, when various situation occures, proper reaction was send to chatengine.
    /// </summary>
    public class AIChatBot : MonoBehaviour
    {
        /// <summary>
        /// Fields to control min and max delay for showing message
        /// </summary>
        public float MinDelayTime = 1;
        /// <summary>
        /// Random.Range on floats is inclusive at both ends, so each reply waits between
        /// MinDelayTime and MaxDelayTime seconds, plus any extra delay. With the defaults 1 and 3
        /// that is 1 to 3 seconds.
        /// </summary>
        public float MaxDelayTime = 3;
        
        /// <summary>
        /// Serialized engine used to handle chatbox work
        /// </summary>
        [SerializeField] private ChatEngine _chatEngine;

        /// <summary>
        /// Serialized match manager used to recognice actual state of game
        /// </summary>
        [SerializeField] private MatchManager _matchManager;
        
        /// <summary>
        /// Setting of currently assigned ai chatbot for this game
        /// </summary>
        private ChatBotSettings _currentChatBot;

        /// <summary>
        /// Missing references are logged as errors but then looked up in the scene, so a
        /// misconfigured prefab still works, only more slowly.
        /// </summary>
        private void Awake()
        {
            // check if chat engine has been setted.
            if (_chatEngine == null)
            {
                Debug.LogError("[AIChatBot] ChatEngine reference not assigned!");
                _chatEngine = FindObjectOfType<ChatEngine>();
            }

            // check if match manager has been setted.
            if (_matchManager == null)
            {
                Debug.LogError("[AIChatBot] MatchManager reference not assigned!");
                _matchManager = FindObjectOfType<MatchManager>();
            }
        }

        // Start is called before the first frame update
        void Start()
        {
        }
        
        /// <summary>
        /// Only the settings signal is subscribed here. The other match signals are added once
        /// settings are applied, so tutorial and boss matches never receive bot reactions.
        /// </summary>
        private void OnEnable()
        {
            // prepare for starting of the match
            _matchManager.SignalOnSettingsApplied.AddListener(OnMatchSettingsApplied);
        }

        private void OnMatchSettingsApplied()
        {
            // modify, if tutorial or boss match is active, dont use ai chatbot (a campaign match
            // may come before any multiplayer opponent was taken)
            if (_matchManager.Settings.IsTutorial || (MultiplayerData.CurrentOpponent != null && MultiplayerData.CurrentOpponent.Type == Playfab.Data.OpponentType.Boss))
            {
                // _currentChatBot stays unset on this path. No reaction listener is registered, so
                // none of the reaction methods run.
                return;
            }
            // get random ai chat bot from AI's definitions
            _currentChatBot = AIManager.Instance.GetRandomChatBot();
            // start game
            OnMatchStarting();

            // observe usage of chat engine by player
            _chatEngine.OnPlayerChatMsgSent.AddListener(PlayerChatMsgReaction);
            // These listeners are added on every settings signal. OnDisable removes them, which
            // keeps a re-enable from stacking duplicate handlers.
            _matchManager.SignalOnGameEnded.AddListener(OnMatchEnding);
            _matchManager.SignalOnGoalScored.AddListener(OnGoal);
            _matchManager.SignalOnKickOFf.AddListener(OnKickOff);
        }

        private void OnDisable()
        {
            if (_chatEngine)
            {
                _chatEngine.OnPlayerChatMsgSent.RemoveListener(PlayerChatMsgReaction);
            }

            if (_matchManager)
            {
                _matchManager.SignalOnSettingsApplied.RemoveListener(OnMatchSettingsApplied);
                _matchManager.SignalOnGameEnded.RemoveListener(OnMatchEnding);
                _matchManager.SignalOnGoalScored.RemoveListener(OnGoal);
                _matchManager.SignalOnKickOFf.RemoveListener(OnKickOff);
            }
        }

        private void OnMatchStarting()
        {
            // handle message send after game starts
            StartGameReaction();
        }

        /// <summary>
        /// playerWon refers to the human player, so a player win makes the bot react as the losing
        /// side, and a player loss makes it react as the winner.
        /// </summary>
        private void OnMatchEnding(bool playerWon)
        {
            if (playerWon)
            {
                EndGameReactionLose();
            }
            else
            {
                EndGameReactionWon();
            }
        }

        private void OnKickOff()
        {
            KickOffReaction();
        }

        /// <summary>
        /// byPlayer true means the human scored, which triggers the player-goal reaction. Otherwise
        /// the bot scored and the ReactToOwnGoal set is used.
        /// </summary>
        private void OnGoal(bool byPlayer)
        {
            if (byPlayer)
            {
                PlayerGoalReaction();
            }
            else
            {
                OpponentGoalReaction();
            }
        }

        #region Reactions to match related situations

        /// <summary>
        /// The game start reaction adds 1 second on top of the random delay. With the defaults it
        /// appears 2 to 4 seconds after the start.
        /// </summary>
        public void StartGameReaction()
        {
            if (!WillBeApplied(_currentChatBot.ReactToGameStart.React,
                _currentChatBot.ReactToGameStart.Probability))
            {
                return;
            }

            ApplyMessage(_currentChatBot.ReactToGameStart.Messages, 1f);
        }

        public void EndGameReactionWon()
        {
            if (!WillBeApplied(_currentChatBot.ReactToGameEndWon.React,
                _currentChatBot.ReactToGameEndWon.Probability))
            {
                return;
            }

            ApplyMessage(_currentChatBot.ReactToGameEndWon.Messages);
        }

        public void EndGameReactionLose()
        {
            if (!WillBeApplied(_currentChatBot.ReactToGameEndLose.React,
                _currentChatBot.ReactToGameEndLose.Probability))
            {
                return;
            }

            ApplyMessage(_currentChatBot.ReactToGameEndLose.Messages);
        }

        public void KickOffReaction()
        {
            if (!WillBeApplied(_currentChatBot.ReactToKickOff.React,
                _currentChatBot.ReactToKickOff.Probability))
            {
                return;
            }

            ApplyMessage(_currentChatBot.ReactToKickOff.Messages);
        }

        public void OpponentGoalReaction()
        {
            if (!WillBeApplied(_currentChatBot.ReactToOwnGoal.React,
                _currentChatBot.ReactToOwnGoal.Probability))
            {
                return;
            }

            ApplyMessage(_currentChatBot.ReactToOwnGoal.Messages);
        }

        public void PlayerGoalReaction()
        {
            if (!WillBeApplied(_currentChatBot.ReactToPlayerGoal.React,
                _currentChatBot.ReactToPlayerGoal.Probability))
            {
                return;
            }

            ApplyMessage(_currentChatBot.ReactToPlayerGoal.Messages);
        }

        /// <summary>
        /// index is the position of the clicked bubble in ChatEngine.AvailableBubbles, cast to
        /// ChatMessages. The bubble order must therefore match the enum order.
        /// </summary>
        private void PlayerChatMsgReaction(int index)
        {
            if (!WillBeApplied(_currentChatBot.ReactToPlayerMessages.React,
                _currentChatBot.ReactToPlayerMessages.Probability))
            {
                return;
            }

            ChatMessages playerMsgToReact = (ChatMessages) index;
            var availableReactions = _currentChatBot.ReactToPlayerMessages.Messages.FirstOrDefault(x =>
                x.MessageReactTo == playerMsgToReact);

            // If no reaction set exists for this player message, the bot stays silent even though
            // the probability check passed.
            if (availableReactions != null)
            {
                ApplyMessage(availableReactions.Reactions);
            }
        }

        #endregion
        
        #region privates

        /// <summary>
        /// Method used to extract random message from available reactions of one situation, reaction was done with extra delay.
        /// </summary>
        /// <param name="messages">List of available reactions for one situation</param>
        /// <param name="extraDelay">Extra delay for reaction</param>
        private void ApplyMessage(List<ChatMessages> messages, float extraDelay = 0f)
        {
            // The int Random.Range excludes its upper bound, so the pick covers 0 to Count-1. An
            // empty list would throw here. The chosen enum value is used as an index into
            // AvailableBubbles.
            StartCoroutine(DelayAndShowMsg((int)messages[UnityEngine.Random.Range(0, messages.Count)], extraDelay));
        }

        /// <summary>
        /// Method to determine, if chatbot will react to situation
        /// </summary>
        /// <param name="reactOn">If setting contains setting to do this</param>
        /// <param name="probability">Probability of reaction in %</param>
        /// <returns>True if message has passed reaction</returns>
        private bool WillBeApplied(bool reactOn, int probability)
        {
            if (!reactOn)
            {
                return false;
            }

            return ProbabilityPassed(probability);
        }

        /// <summary>
        /// Method for control probability of execution
        /// </summary>
        /// <param name="valueToPass">Value in % to compare with random number</param>
        /// <returns>True if value has passed with random number</returns>
        private bool ProbabilityPassed(int valueToPass)
        {
            // The int Range excludes its upper bound, giving 0 to 99 inclusive, or 100 outcomes.
            // A probability of 100 always passes, and 0 never passes.
            // Negative values never pass.
            int randomNum = UnityEngine.Random.Range(0, 100);
            if (randomNum < valueToPass)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Special method used for show message to chat with delay
        /// </summary>
        /// <param name="indexOfMsg">Index of message</param>
        /// <param name="extraDelay">Extra Delay for message showing</param>
        /// <returns></returns>
        private IEnumerator DelayAndShowMsg(int indexOfMsg, float extraDelay = 0f)
        {
            yield return new WaitForSeconds(Random.Range(MinDelayTime, MaxDelayTime) + extraDelay);
            // ObtainChatMessage drops the message if the opponent bubble is still showing, so
            // replies that arrive close together can be lost.
            _chatEngine.ObtainChatMessage(indexOfMsg);
        }

        #endregion

    }
}

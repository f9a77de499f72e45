/*
 * Defines editor-authored data for how a chat bot reacts. It has one reaction for each match event
 * and a set of replies keyed to the human player's messages. Each reaction carries an on/off flag
 * and a probability from 1 to 100. An event reaction lists candidate messages, while a message
 * reaction maps one incoming message to its candidate replies.
 */
using System.Collections.Generic;
using Assets.Scripts.AI.Soccer;
using Assets.Scripts.Screens.LevelScreen.Chat;
using I2.Loc;
using DorlaVia.EditorUtils.EditorAtributes;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.AI
{
    [CreateAssetMenu(fileName = "ChatBotSettings", menuName = "DorlaVia/AI/Chat bot")]
    public class ChatBotSettings : ScriptableObject
    {
        public ChatEventReaction ReactToGameStart;
        public ChatEventReaction ReactToGameEndWon;
        public ChatEventReaction ReactToGameEndLose;
        public ChatEventReaction ReactToKickOff;
        public ChatEventReaction ReactToOwnGoal;
        public ChatEventReaction ReactToPlayerGoal;
        public ChatMsgReaction ReactToPlayerMessages;
    }

    [System.Serializable]
    public class ChatReaction
    {
        public bool React;
        /// <summary>
        /// Held as a whole-number percentage, so the editor slider never offers 0.
        /// </summary>
        [Range(1, 100)]
        public int Probability;
    }

    [System.Serializable]
    public class ChatEventReaction : ChatReaction
    {
        public List<ChatMessages> Messages;
    }

    [System.Serializable]
    public class ChatMsgReaction : ChatReaction
    {
        public List<ChatPlayerReaction> Messages;
    }

    [System.Serializable]
    public class ChatPlayerReaction
    {
        /// <summary>
        /// The incoming player message this entry matches; Reactions holds the possible answers to
        /// it.
        /// </summary>
        public ChatMessages MessageReactTo;
        public List<ChatMessages> Reactions;
    }
}

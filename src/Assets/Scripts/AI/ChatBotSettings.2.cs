/*
 * Defines the chat bot configuration asset that AIManager picks from at random. Each match event
 * gets a reaction with an on switch, a probability from 1 to 100 and a list of messages. Player
 * messages get a reaction whose entries pair a message to react to with a list of possible
 * replies.
 */
using Assets.Scripts.Screens.LevelScreen.Chat;
using System;
using System.Collections.Generic;
using UnityEngine;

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
        [Range(1, 100)]
        public int Probability;
    }

    [Serializable]
    public class ChatEventReaction : ChatReaction
    {
        public List<ChatMessages> Messages;
    }

    [Serializable]
    public class ChatMsgReaction : ChatReaction
    {
        public List<ChatPlayerReaction> Messages;
    }

    [Serializable]
    public class ChatPlayerReaction
    {
        public ChatMessages MessageReactTo;
        public List<ChatMessages> Reactions;
    }
}

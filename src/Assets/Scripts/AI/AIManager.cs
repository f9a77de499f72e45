/*
 * Holds the opponent and tutorial soccer brains and a list of chat-bot settings, and hands out one
 * of those settings at random.
 */
using System.Collections.Generic;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.AI
{
    public class AIManager : Singleton<AIManager>
    {
        public AI.Soccer.BaseSoccerBrain OpponentAIBrain;
        public AI.Soccer.BaseSoccerBrain TutorialAIBrain;

        [Space(5)]
        [SerializeField] private List<ChatBotSettings> _chatBotSettings;
        
        

        public ChatBotSettings GetRandomChatBot()
        {
            // Integer Random.Range excludes its upper bound, so every index from 0 to Count - 1
            // can be drawn.
            return _chatBotSettings[Random.Range(0, _chatBotSettings.Count)];
        }
    }
}

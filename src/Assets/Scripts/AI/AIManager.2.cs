/*
 * Singleton that exposes the opponent and tutorial soccer brains and hands out chat bot settings.
 */
using Assets.Scripts.AI.Soccer;
using DorlaVia.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.AI
{
    public class AIManager : Singleton<AIManager> {

        public BaseSoccerBrain OpponentAIBrain;
        public BaseSoccerBrain TutorialAIBrain;
        
        [Space(5)]
        [SerializeField] private List<ChatBotSettings> _chatBotSettings;
        public ChatBotSettings GetRandomChatBot()
        {
            // The int overload of Random.Range excludes its upper bound, so any list index can be
            // returned; an empty list makes the index throw.
            return _chatBotSettings[Random.Range(0, _chatBotSettings.Count)];
        }
    }
}

using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen.Chat
{
    /// <summary>
    /// Class responsible for single bubble showing with animations and with emoticons/text setted
    /// </summary>
    public class ChatBubbleContent : MonoBehaviour
    {
        public Button Button;
        public ChatBubbleType Type;
        public Localize Text;

        [Tooltip("List of possible emoticons for displayed bubble")]
        public List<Animator> Emoticons;
        
        /// <summary>
        /// Indication if bubble is currently showing.
        /// </summary>
        public bool Showing { get; private set; }

        private void Awake()
        {
            // Showing, not the GameObject's active state, is what ChatEngine checks before opening
            // the window or showing a bot reply.
            Showing = false;   
        }

        /// <summary>
        /// Method used for configuring content of current bubble with other configured bubble
        /// </summary>
        /// <param name="contentToSet"></param>
        /// <param name="index"></param>
        public void SetBubbleContent(ChatBubbleContent contentToSet, int index)
        {
            // Only Type and the text term are copied from the source bubble. For emoticons, index
            // chooses which child Animator stays active, so the two lists must line up.
            this.Type = contentToSet.Type;
            
            if (Type == ChatBubbleType.Emoticon)
            {
                for (int i = 0; i < Emoticons.Count; i++)
                {
                    // An index outside the Emoticons range leaves every emoticon hidden.
                    Emoticons[i].gameObject.SetActive(i == index);
                }

                Text.gameObject.SetActive(false);
            }
            else
            {
                // dont show emoticons
                for (int i = 0; i < Emoticons.Count; i++)
                {
                    Emoticons[i].gameObject.SetActive(false);
                }
                
                // set right texst from settings
                this.Text.SetTerm(contentToSet.Text.Term);

                // activate displaying for text
                this.Text.gameObject.SetActive(true);
            }

            Showing = true;
        }

        /// <summary>
        /// Method controlling deactivating of current bubble
        /// </summary>
        public void DeactivateBubble()
        {
            // Showing must be reset here. Otherwise the player could not reopen the chat window,
            // and the bot's bubble would ignore all later messages.
            Showing = false;
            gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Enumeration defining differences between emoticon and text bubble showing 
        /// </summary>
        public enum ChatBubbleType
        {
            Emoticon,
            Text
        }
    }
}

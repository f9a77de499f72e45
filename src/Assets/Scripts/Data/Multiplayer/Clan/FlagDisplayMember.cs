/*
 * Shows a member's country as a flag sprite loaded from Resources under Flags/Flag_ plus the
 * country string. When no such sprite exists, it writes the string itself as text.
 */
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Data.Multiplayer.Clan
{
    public class FlagDisplayMember : MonoBehaviour
    {
        public Image FlagImage;
        public TextMeshProUGUI FlagText;

        /// <summary>
        /// Set display flag
        /// </summary>
        /// <param name="country">SimpleID</param>
        public void SetFlag(string country)
        {
            var sprite = Resources.Load<Sprite>("Flags/Flag_" + country);
            // A found sprite leaves FlagText untouched, and a missing one leaves FlagImage
            // untouched.
            if (sprite != null)
            {
                if (FlagImage)
                {
                    FlagImage.sprite = sprite;
                }
            }
            else if (FlagText)
            {
                FlagText.text = country;
            }
        }
    }
}

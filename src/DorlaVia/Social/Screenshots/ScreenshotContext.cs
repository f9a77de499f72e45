using I2.Loc;
using UnityEngine;

namespace DorlaVia.Social.Screenshots
{
    [CreateAssetMenu(menuName = "DorlaVia/Social/New Screenshot Context", fileName = "NewScreenshotContext")]
    public class ScreenshotContext : ScriptableObject
    {
        /// <summary>
        /// Filename is relative and is written under Application.persistentDataPath.
        /// </summary>
        [Tooltip("Screenshot filename including the extension.")]
        public string Filename;
        [Tooltip("Localization term (!) to be used as subject when sharing via e-mail")]
        public LocalizedString Title;
        [Tooltip("Localization term (!) for the description to be passed to the sharing platform. Can include hashtags. (unconfirmed)")]
        public LocalizedString Body;
        [Tooltip("Localization term (!) for the message to show to the player when choosing which app to use, e.g. \"Share your screenshot\"")]
        public LocalizedString ChooserMessage;
    }
}

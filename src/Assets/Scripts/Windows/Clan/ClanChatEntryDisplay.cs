/*
 * Displays one chat message as a name and a text block whose height is resized to its wrapped line
 * count.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanChatEntryDisplay : MonoBehaviour
    {
        public TextMeshProUGUI 		TextPlayerName;
		public TextMeshProUGUI 		Text;

        public void OnEnable()
        {

        }

        public void OnDisable()
        {

		}

        public void SetData(string data)
        {
            // Expects "name/:/text"; a message without the separator is ignored, and text after a
            // second separator is dropped.
            var words = data.Split(new string[] { "/:/" }, System.StringSplitOptions.None);
            if (words.Length > 1)
                SetData(words[0], words[1]);
		}

        public void SetData(string name, string text)
        {
            TextPlayerName.text = name;

            Text.SetText(text);

            // Recomputes the text layout now so lineCount matches the new text; each line gets 50
            // units, so 3 lines give a height of 150.
            Text.ForceMeshUpdate();

            var size = Text.rectTransform.sizeDelta;
            size.y = Text.textInfo.lineCount * 50;
            Text.rectTransform.sizeDelta = size;
		}
	}
}

/*
 * A localization term together with the text colours it is shown in. UpdateColor applies the face
 * colour and, for TextMeshPro labels, the outline colour, each only when its flag is set.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utils.I2Utils
{
    [Serializable]
    public class I2ColoredTermSelector : I2TermSelector
    {
        public bool ChangeColor;
        public Color TextColor = Color.white;
        public bool ChangeOutlineColor;
        public Color OutlineColor = Color.black;

        public I2ColoredTermSelector()
        {
        }

        public I2ColoredTermSelector(bool changeColor, Color textColor, bool changeOutlineColor, Color outlineColor)
        {
            ChangeColor = changeColor;
            TextColor = textColor;
            ChangeOutlineColor = changeOutlineColor;
            OutlineColor = outlineColor;
        }

        /// <summary>
        /// Does nothing for a missing label. The outline colour applies to TextMeshPro labels only.
        /// </summary>
        public void UpdateColor(UnityEngine.UI.Graphic label)
        {
            if (label == null)
                return;

            if (ChangeColor)
                label.color = TextColor;

            if (ChangeOutlineColor)
            {
                var textMeshPro = label as TMP_Text;
                if (textMeshPro != null)
                    textMeshPro.outlineColor = OutlineColor;
            }
        }
    }
}

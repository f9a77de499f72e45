/*
 * The yes/no question window. It is opened with a ConfirmationWindowSetup as context, which gives
 * the icon, the title and text terms with their colours, and which of the two buttons show, in
 * which order and colour. The window always closes with a bool result: true for yes, false for no
 * or close, so openers can read WindowReturnData.Result as a bool.
 */
using Assets.Scripts.Utils.I2Utils;
using Assets.Scripts.Windows.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class ConfirmationWindowController : WindowControllerExtended
    {
        public Image Icon;
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI MainText;

        [Space(5)]
        public Button YesButton;
        public TextMeshProUGUI YesText;
        public Button NoButton;
        public TextMeshProUGUI NoText;
        public Button CloseButton;

        private void OnEnable()
        {
            if (YesButton != null)
            {
                YesButton.onClick.AddListener(OnYesClicked);
            }
            if (NoButton != null)
            {
                NoButton.onClick.AddListener(OnNoClicked);
            }
            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnNoClicked);
            }
        }

        private void OnDisable()
        {
            if (YesButton != null)
            {
                YesButton.onClick.RemoveListener(OnYesClicked);
            }
            if (NoButton != null)
            {
                NoButton.onClick.RemoveListener(OnNoClicked);
            }
            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnNoClicked);
            }
        }

        /// <summary>
        /// A context that is not a ConfirmationWindowSetup leaves the window as it was set up last.
        /// </summary>
        protected internal override void PrepareToOpenWindow(object context)
        {
            var setup = context as ConfirmationWindowSetup;
            if (setup == null)
            {
                return;
            }

            if (Icon != null)
            {
                Icon.sprite = setup.IconSprite;
                Icon.gameObject.SetActive(setup.IconSprite != null);
            }
            SetLabel(TitleText, setup.TitleTerm);
            SetLabel(MainText, setup.MainTextTerm);

            SetButton(YesButton, YesText, setup.YesEnabled, setup.YesTerm, setup.YesButtonColor);
            SetButton(NoButton, NoText, setup.NoEnabled, setup.NoTerm, setup.NoButtonColor);

            // The buttons share a parent: the right one is placed after the left one.
            if (YesButton != null && NoButton != null && YesButton.transform.parent == NoButton.transform.parent)
            {
                if (setup.YesButtonPosition == ConfirmationWindowSetup.Position.Right)
                {
                    YesButton.transform.SetAsLastSibling();
                }
                else
                {
                    NoButton.transform.SetAsLastSibling();
                }
            }
        }

        private static void SetLabel(TextMeshProUGUI label, I2ColoredTermSelector term)
        {
            if (label == null || term == null)
            {
                return;
            }
            label.text = term.GetTranslation();
            term.UpdateColor(label);
        }

        private static void SetButton(Button button, TextMeshProUGUI label, bool enabled, I2ColoredTermSelector term, Color color)
        {
            if (button == null)
            {
                return;
            }
            button.gameObject.SetActive(enabled);
            if (button.image != null)
            {
                button.image.color = color;
            }
            SetLabel(label, term);
        }

        private void OnYesClicked()
        {
            CloseWindow(true);
        }

        private void OnNoClicked()
        {
            CloseWindow(false);
        }
    }
}

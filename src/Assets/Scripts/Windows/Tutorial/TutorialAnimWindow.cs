/*
 * Shows a tutorial animation window. It instantiates the prefab passed as context behind its
 * siblings, fills the icon and texts from the prefab's TutorialAnimSetup, and reveals the OK
 * button after a delay. Pressing OK closes the window.
 */
using System.Collections;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialAnimWindow : WindowControllerExtended
    {
        [Header("References")]
        public RectTransform ParentTransform;
        public Image MainIcon;
        public Localize NameLocalize;
        public Localize HintLocalize;
        public Button OkButton;

        [Header("Setup")]
        public float TimeToButtonShow = 1f;

        protected internal override void PrepareToOpenWindow(object context)
        {
            if (context != null)
            {
                // The context must be a GameObject prefab; any other object makes this cast throw.
                var animSetupPrefab = (GameObject)context;
                Instantiate(animSetupPrefab, ParentTransform).transform.SetAsFirstSibling();
                // Setup values are read from the prefab asset rather than the new instance, and
                // both hold the same inspector values.
                var animSetup = animSetupPrefab.GetComponent<TutorialAnimSetup>();
                if (animSetup != null)
                {
                    MainIcon.sprite = animSetup.TutorialIcon;
                    NameLocalize.SetTerm(animSetup.TutorialNameTerm.Term);
                    HintLocalize.SetTerm(animSetup.TutorialHintTerm.Term);
                }
                // The coroutine starts only when a context is given, so with a null context the OK
                // button stays hidden.
                StartCoroutine(ShowHintButtonCoroutine());
            }
        }

        void OnEnable()
        {
            if (OkButton != null)
            {
                OkButton.onClick.AddListener(OnOkButtonClick);
                // Hidden on every enable, so each opening waits the full delay again.
                OkButton.gameObject.SetActive(false);
            }
        }

        void OnDisable()
        {
            if (OkButton != null)
            {
                OkButton.onClick.RemoveListener(OnOkButtonClick);
            }
        }

        void OnOkButtonClick()
        {
            CloseWindow();
        }

        IEnumerator ShowHintButtonCoroutine()
        {
            // Realtime wait, so the button still appears while Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(TimeToButtonShow);
            OkButton.gameObject.SetActive(true);
        }
    }
}

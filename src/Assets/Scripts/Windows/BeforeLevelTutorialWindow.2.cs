using Assets.Scripts.Data;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Extensions;

namespace Assets.Scripts.Windows
{
    public class BeforeLevelTutorialWindow : PuppetBaseWindowController
    {
        public Button CloseBtn;

        public BeforeLevelTutorialWindow()
            : base()
        {

        }

        /// <summary>
        /// Added on enable and removed on disable, so reopening the window never stacks duplicate
        /// close handlers.
        /// </summary>
        private void OnEnable()
        {
            if (CloseBtn) CloseBtn.onClick.AddListener(OnCloseClick);
        }

        private void OnDisable()
        {
            if (CloseBtn) CloseBtn.onClick.RemoveListener(OnCloseClick);
        }
      

        protected internal override void PrepareToOpenWindow(object context)
        {
            Time.timeScale = 0f;
        }

        private void OnCloseClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // Sets normal speed, not whatever scale was active before the window paused the game.
            Time.timeScale = 1f;
            CloseWindow();
        }

        // Use this for initialization
        void Start()
        {

        }
	
        // Update is called once per frame
        void Update()
        {
	
        }
    }
}

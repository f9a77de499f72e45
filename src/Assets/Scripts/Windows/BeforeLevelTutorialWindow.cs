/*
 * Pauses the game while the pre-level tutorial window is open by setting timeScale to zero, and
 * resumes it when the close button is clicked; the click listener is added on enable and removed
 * on disable.
 */
namespace Assets.Scripts.Windows
{
	using Data;
	using Extensions;

	public class BeforeLevelTutorialWindow : WindowControllerExtended
	{
		public UnityEngine.UI.Button CloseBtn;

		private void OnEnable()
		{
			if (CloseBtn)
				CloseBtn.onClick.AddListener(OnCloseClick);
		}

		private void OnDisable()
		{
			if (CloseBtn)
				CloseBtn.onClick.RemoveListener(OnCloseClick);
		}

		protected internal override void PrepareToOpenWindow(object context)
		{
			UnityEngine.Time.timeScale = 0f;
		}

		private void OnCloseClick()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
			// Normal speed comes back only on this path, so closing the window another way leaves
			// timeScale at zero.
			UnityEngine.Time.timeScale = 1f;
			CloseWindow();
		}

		private void Start()
		{

		}

		private void Update()
		{

		}
	}
}

using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Hints;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Screens
{
	public class OpenAlbumScreenButton : MonoBehaviour
	{
		public Button AlbumButton;

		/// <summary>
		/// The listener is added on enable and removed on disable, so re-enabling the button never
		/// attaches a second handler.
		/// </summary>
		private void OnEnable()
		{
			if ((bool)AlbumButton)
			{
				AlbumButton.onClick.AddListener(OnAlbumClicked);
			}
		}

		private void OnDisable()
		{
			if ((bool)AlbumButton)
			{
				AlbumButton.onClick.RemoveListener(OnAlbumClicked);
			}
		}

		private void OnAlbumClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
			string currentScreenID = ScreenMgr.CurrentScreenID;
			// Clicking while the album is already showing only plays the click sound.
			if (currentScreenID != ScreenIDs.ALBUM_SCREEN)
			{
				// The hint flag is saved only when it was set, so repeat visits do not write the
				// hints store.
				if (GlobalData.HintsData.NewPlayerInCollection)
				{
					GlobalData.HintsData.NewPlayerInCollection = false;
					GlobalData.HintsDS.Save();
				}
				ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
			}
		}
	}
}

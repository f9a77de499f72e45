using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using strange.extensions.signal.impl;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Leaderboard
{
	public abstract class ABaseLeaderboard<TEntry> : ABaseViewBehaviour where TEntry : MonoBehaviour
	{
		public Signal SignalOnScrollToPlayerPosFinished { get; set; } = new Signal();
		[ SerializeField ] protected ScrollRect ScrollRect;
		[ SerializeField ] protected GameObject EntryPrefab;
		[ SerializeField ] protected GameObject LoadingPopUp;

		private Coroutine _scrollingCoroutine;

		protected abstract float GetPlayerEntryScrollPosition();

		public void ScrollToPlayerPos( float duration )
		{
			// Any running scroll is stopped first so two coroutines never write the scroll
			// position at once.
			if( _scrollingCoroutine != null ) { StopCoroutine( _scrollingCoroutine ); }

			if( gameObject.activeInHierarchy )
			{
				_scrollingCoroutine = StartCoroutine( ScrollToPos( duration ) );
			}
			else
			{
				ScrollRect.verticalNormalizedPosition = GetPlayerEntryScrollPosition();
				ScrollRect.StopMovement();

				SignalOnScrollToPlayerPosFinished.Dispatch();
			}
		}

		protected IEnumerator ScrollToPos( float duration )
		{
			// If we are within a Window that is still transitioning, wait for the transition to be finished before starting the scroll
			LeaderboardWindowController window = GetComponentInParent<LeaderboardWindowController>();
			if( window != null )
			{
				while( window.State == WindowDetail.WindowState.Opening )
				{
					yield return null;
				}
			}

			ScrollRect.StopMovement();
			float startPos = ScrollRect.verticalNormalizedPosition;
			// Unscaled time keeps the scroll moving while the time scale is zero. The target is
			// read again each frame so a moving entry is still reached.
			for( float t = 0.0f; t < 1.0f; t += Time.unscaledDeltaTime / duration )
			{
				float targetPos = GetPlayerEntryScrollPosition();
				ScrollRect.verticalNormalizedPosition = Mathf.Lerp( startPos, targetPos, t );

				yield return null;
			}

			// The loop ends before t reaches 1, so the exact target is set here.
			ScrollRect.verticalNormalizedPosition = GetPlayerEntryScrollPosition();
			ScrollRect.StopMovement();

			// Listeners get the signal one frame after the final position is set.
			yield return null;

			SignalOnScrollToPlayerPosFinished.Dispatch();
		}
	}
}

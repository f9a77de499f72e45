/*
 * Builds a full-screen overlay from code. A root GameObject holds a screen-space overlay Canvas
 * and a GraphicRaycaster, and its child Image is tinted with the given color and stretched to
 * every edge. The caller gets the root and hides the overlay by destroying it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Adverts.MockAds
{
	public static class MockUtils
	{
		public static GameObject ShowBlockingOverlay(Color backgroundColor)
		{
			var screenBlocker = new GameObject("ScreenBlocker", typeof(Canvas));
			// The raycaster lets the overlay's Image catch pointer input, which keeps clicks from
			// reaching UI beneath it.
			screenBlocker.AddComponent<GraphicRaycaster>();
			var canvas = screenBlocker.GetComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			var background = new GameObject("Image", typeof(Image));
			background.transform.parent = screenBlocker.transform;
			var bgImg = background.GetComponent<Image>();
			bgImg.color = backgroundColor;
			var bgCanvasGroup = background.AddComponent<CanvasGroup>();
			bgCanvasGroup.blocksRaycasts = true;
			bgCanvasGroup.interactable = true;
			var bgRectTransform = background.GetComponent<RectTransform>();
			// Anchors from 0 to 1 with zero offsets make the Image fill the whole canvas at any
			// resolution.
			bgRectTransform.anchorMin = Vector2.zero;
			bgRectTransform.anchorMax = Vector2.one;
			bgRectTransform.offsetMin = Vector2.zero;
			bgRectTransform.offsetMax = Vector2.zero;
			return screenBlocker;
		}
	}
}

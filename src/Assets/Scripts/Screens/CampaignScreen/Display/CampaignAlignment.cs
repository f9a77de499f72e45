/*
 * On enable, sizes its RectTransform to fit all views side by side and places them in one row of
 * ItemWidth-wide slots centered on x = 0.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
  public class CampaignAlignment : MonoBehaviour
  {
    public SeasonView[] Views;

    public int ItemWidth = 1280;

    void OnEnable()
    {
      RectTransform rt = gameObject.GetComponent<RectTransform>();

      float width = ItemWidth*Views.Length;
      rt.sizeDelta = new Vector2(width, 10);

      // Center of the first slot. Example: three views at 1280 give a width of 3840 and x
      // positions of -1280, 0 and 1280.
      float nextX = -((width - ItemWidth) / 2.0f);
      for (int i=0; i<Views.Length; ++i)
      {
        SeasonView v = Views[i];

        RectTransform viewRT = v.GetComponent<RectTransform>();

        Vector2 anchoredPosition = viewRT.anchoredPosition;
        anchoredPosition.x = nextX;
        viewRT.anchoredPosition = anchoredPosition;
        nextX += ItemWidth;
      }

    }

    void OnDisable()
    {
      for (int i = 0; i < Views.Length; ++i)
      {
      }
    }

    public void OnLeftClicked()
    {
    }

    public void OnRightClicked()
    {
    }
  }
}

/*
 * Picks one stadium background sprite from three serialized states, and every property setter
 * redraws at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
  public class MatchBackgrounDisplay : MonoBehaviour
  {
    public Image Image;

    public Sprite LockedSprite;
    public Sprite UnlockedSprite;
    
    public Sprite BronzeSprite;
    public Sprite SilveSprite;
    public Sprite GoldSprite;

    public Sprite LatestSprite;

    [SerializeField]
    private bool _isLocked = false;

    [SerializeField]
    private bool _isLatest = false;

    [SerializeField]
    private int _stars = 0;

    public bool IsLocked
    {
      get { return _isLocked; }
      set 
      { 
        _isLocked = value;
        UpdateImage();
      }
    }

    public bool IsLatest
    {
      get { return _isLatest; }
      set { 
        _isLatest = value;
        UpdateImage();
      }
    }

    public int Stars
    {
      get { return _stars; }
      set
      {
        _stars = value;
        UpdateImage();
      }
    }

    /// <summary>
    /// The latest flag beats everything else. With zero stars the lock flag picks the locked or
    /// unlocked sprite. One, two or three stars pick bronze, silver or gold, and any other count,
    /// negative or above 3, falls back to the locked sprite whatever IsLocked says. Example: Stars
    /// = 2 with IsLocked true shows the silver sprite.
    /// </summary>
    private void UpdateImage()
    {
      if (Image != null)
      {
        if (IsLatest)
        {
          Image.sprite = LatestSprite;
        }
        else
        {
          if (Stars == 0)
          {
            Image.sprite = IsLocked ? LockedSprite : UnlockedSprite;
          }
          else
          {
            switch (Stars)
            {
              case 1:
                Image.sprite = BronzeSprite;
                break;
              case 2:
                Image.sprite = SilveSprite;
                break;
              case 3:
                Image.sprite = GoldSprite;
                break;
              default:
                Image.sprite = LockedSprite;
                break;
            }
          }
        }
      }
    }
  }
}

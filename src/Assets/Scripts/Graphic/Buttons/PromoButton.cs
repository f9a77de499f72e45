using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Playfab;
using DorlaVia.Server.Playfab;
using static Assets.Scripts.Data.GlobalData;

namespace Assets.Scripts.Graphic.Buttons
{
    /// <summary>
    /// Social-media link button. The first click requests a one-time reward, and every click opens
    /// Url.
    /// </summary>
    public class PromoButton : MonoBehaviour
    {
        public enum PromoType
        {
            Instagram,
            FB
        }

        public Button Button;
        public GameObject RewardAmountDisplay;
        public Animator Animator;
        public GameObject Hint;
        public string Url;
        public PromoType Promo;
        
        public bool RewardAvailable
        {
            get
            {
                // The reward flags are stored as "clicked", so availability is their inverse. An
                // unknown promo type never has a reward.
                if(Promo == PromoType.FB)
                {
                    return !ApplicationData.FBPromoRewardClicked;
                }else if(Promo == PromoType.Instagram)
                {
                    return !ApplicationData.InstagramPromoRewardClicked;
                }
                return false;
            }
            private set
            {
                if (Promo == PromoType.FB)
                {
                    ApplicationData.FBPromoRewardClicked = !value;
                }
                if (Promo == PromoType.Instagram)
                {
                    ApplicationData.InstagramPromoRewardClicked = !value;
                }
            }
        }

        public void OnEnable()
        {
            if(Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }

            if (RewardAmountDisplay != null)
            {
                RewardAmountDisplay.SetActive(RewardAvailable);
                if (RewardAvailable)
                {
                    // This takes the first Text under the object, which may be one outside
                    // RewardAmountDisplay.
                    Text ammountText = GetComponentInChildren<Text>();
                    if (ammountText != null)
                    {
                        if (Promo == PromoType.FB)
                        {
                            ammountText.text = "+" + ApplicationData.FBReward;
                        }
                        if (Promo == PromoType.Instagram)
                        {
                            ammountText.text = "+" + ApplicationData.InstagramReward;
                        }
                    }
                }
            }

            if(Animator != null)
            {
                Animator.enabled = RewardAvailable;
            }
        }

        public void OnDisable()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }
        }

        private void OnClicked()
        {
            // Requests the reward only once, then marks it clicked.
            if (RewardAvailable)
            {
                if (Promo == PromoType.FB)
                {
                    PlayfabManager.Instance.RequestFBPromoReward();
                }
                if (Promo == PromoType.Instagram)
                {
                    PlayfabManager.Instance.RequestInstagramPromoReward();
                }
                RewardAvailable = false;
                // This runs only when a reward was available.
                RewardAmountDisplay.SetActive(false);

            }
            // Once the reward is claimed this hides the whole button, and its OnDisable then
            // removes the click listener.
            UpdateState();

            // The URL still opens after the button has been hidden.
            Application.OpenURL(Url);
        }

        private void RefreshHint()
        {
            if(Hint == null)
            {
                return;
            }
            if (RewardAvailable)
            {
                Hint.SetActive(false);
                return;
            }
        }

        public void UpdateState()
        {
            gameObject.SetActive(RewardAvailable);
        }
    }
}

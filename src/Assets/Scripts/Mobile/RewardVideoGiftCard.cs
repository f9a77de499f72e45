/*
 * A reward-video button that grants the currency shown by its CurrencyDisplay and then spawns a
 * card showing the same amount. A click logs analytics, hides the listed objects and disables the
 * button. OnRewarded adds the currency and creates the card prefab beside this button. It
 * announces the card through OnRewardCardSpawned and turns off any AfterLevelVideoReward on it. It
 * then logs the watch and hides this button unless a reward is still pending. A card already
 * rewarded or flagged hide hides itself when its view is shown.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Utils.Firebase;
using UnityEngine;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Mobile
{
public class RewardVideoGiftCard : VideoRewardButton
{
    public bool hide;
    public GameObject CurrencyRewardCardPrefab;
    public GameObject[] HideOnClicked;

    /// <summary>
    /// Listeners receive the new card after its currency is set but before its
    /// AfterLevelVideoReward is turned off.
    /// </summary>
    private readonly Signal<GameObject> _onRewardCardSpawned = new Signal<GameObject>();
    public Signal<GameObject> OnRewardCardSpawned { get { return _onRewardCardSpawned; } }

    protected internal override void OnShowView(DorlaVia.View.Behaviour.BaseParentViewBehaviour parentView)
    {
        // Deactivates before the base view logic runs, so a used or hidden card never appears.
        if (!CanBeActivated())
            gameObject.SetActive(false);
        base.OnShowView(parentView);
    }

    public override bool CanBeActivated()
    {
        if (_rewarded || hide)
            return false;
        return base.CanBeActivated();
    }

    protected override bool OnVideoClicked()
    {
        // The click is logged only when the base accepts it, but the objects are hidden and the
        // button is disabled in every case.
        var onVideoClicked = base.OnVideoClicked();
        if (onVideoClicked)
            FirebaseManager.LogVideoAdClick(FirebaseManager.VideoAdWatchContext.RewardedChestGift);

        if (HideOnClicked != null)
        {
            for (int i = 0; i < HideOnClicked.Length; i++)
            {
                HideOnClicked[i].SetActive(false);
            }
        }

        if (VideoButton != null)
        {
            VideoButton.interactable = false;
        }

        return onVideoClicked;
    }

    protected override void OnRewarded()
    {
        base.OnRewarded();

        // Without a display, an error is logged and neither the currency nor the card is granted,
        // yet the watch is still logged below.
        if (CurrencyDisplay)
        {
            Currency.Instance.AddCurrency(CurrencyDisplay.CurrentCurrencyID, CurrencyDisplay.Amount);

            if (CurrencyRewardCardPrefab != null)
            {
                // Created under the same parent with local values kept, then given this button's
                // local scale so it matches in size.
                var instance = GameObject.Instantiate(CurrencyRewardCardPrefab, transform.parent, false);
                instance.transform.localScale = transform.localScale;

                // The prefab must carry a CurrencyDisplay; this result is used without a null
                // check.
                var display = instance.GetComponent<CurrencyDisplay>();
                display.SetCurrency(CurrencyDisplay.CurrentCurrencyID, CurrencyDisplay.Amount);

                _onRewardCardSpawned.Dispatch(instance);

                // If the card carries its own AfterLevelVideoReward, its video button is hidden
                // and the component is disabled.
                var component = instance.GetComponent<AfterLevelVideoReward>();
                if (component != null)
                {
                    if (component.VideoButton != null)
                    {
                        component.VideoButton.gameObject.SetActive(false);
                    }
                    component.enabled = false;
                }
            }
            else
            {
                Debug.LogError("No CurrencyRewardCardPrefab");
            }
        }
        else
        {
            Debug.LogError("No CurrencyDisplay");
        }

        FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.RewardedChestGift);

        // While the base still reports a pending reward, the button stays active.
        if(!_rewardPending)
            gameObject.SetActive(false);
    }
}
}

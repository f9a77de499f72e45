/*
 * Lets a rewarded card view hide its details and turn off its animator.
 */
namespace Assets.Scripts.Graphic.LeveledCards
{
    public interface IRewardedCardHideDetails
    {
        void HideDetails();
        void DisableAnimator();
    }
}

/*
 * Lets a component be handed a count of rewarded cards as an int.
 */
namespace Assets.Scripts.Graphic.LeveledCards
{
    public interface ISetNumOfRewardedCards
    {
        void SetNumOfRewardedCards(int numOfRewradedCards);
    }
}

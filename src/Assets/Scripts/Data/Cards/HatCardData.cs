/*
 * Card data wrapper for hats, keyed by HatID, with its own cache and signals.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Playfab;

namespace Assets.Scripts.Data.Cards
{
    public class HatCardData : ABaseCardData<Character.HatID, HatCardData>
    {
    }
}

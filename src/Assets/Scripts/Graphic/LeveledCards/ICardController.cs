using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// Any card view, whatever its ID type, so views of characters, hats and accessories can be
    /// gathered and ordered together. Lowercase gameObject lets a MonoBehaviour meet it through
    /// its inherited property.
    /// </summary>
    public interface ICardController
    {
        GameObject gameObject { get; }

        /// <summary>
        /// Rarity of the card shown, as last drawn by the view.
        /// </summary>
        RarityTag Rarity { get; }
    }

    /// <summary>
    /// A card view bound to one card ID type.
    /// </summary>
    public interface ICardController<TID> : ICardController
    {
        TID LinkedCardID { get; }

        /// <summary>
        /// Album cards highlight on tap and follow their card's changes.
        /// </summary>
        bool InAlbum { get; set; }

        /// <summary>
        /// Leagues-window cards follow their card's changes but never show progress, lock or
        /// level.
        /// </summary>
        bool InLeaguesWindow { get; set; }

        /// <summary>
        /// Binds the view to the card with this ID and redraws it.
        /// </summary>
        void LinkCard(TID cardID);
    }
}

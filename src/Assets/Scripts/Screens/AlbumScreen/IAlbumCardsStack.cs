/*
 * Extends a card stack with the album tab it shows in and highlighting of the selected card.
 */
using Assets.Scripts.Screens.AlbumScreen;
using UnityEngine;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public interface IAlbumCardsStack : ICardsStack
    {
        AlbumTab TabToDisplayIn { get; }
        void HighlightSelectedCard();
    }
}

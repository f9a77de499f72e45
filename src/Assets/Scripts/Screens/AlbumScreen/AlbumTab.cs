/*
 * Declares the contract for a card stack that exposes its GameObject and refreshes card state,
 * plus the tabs of the album.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public interface ICardsStack {
        GameObject gameObject { get; }
        void UpdateCardsState();
        void PrepareAttachedCardsCount(int length);
    }

    public enum AlbumTab
    {
        Character,
        Hat,
        Accessory
    }
}

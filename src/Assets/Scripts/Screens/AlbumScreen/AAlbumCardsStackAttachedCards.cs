/*
 * The attaching and ordering half of the album card stack. PrepareAttachedCardsCount gathers the
 * card controllers under the stack and copies the first one until there are enough for every card.
 * SortAndRefreshCards puts the bound controllers in the stack's sort order, redraws each from its
 * card, hides locked hero cards and the controllers no card was bound to, and writes how many of
 * the stack's cards the player owns.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public abstract partial class AAlbumCardsStack<TID, TCtrl>
    {
        /// <summary>
        /// Makes AttachedCards hold at least length controllers. The controllers already under the
        /// stack, active or not, are taken first; missing ones are copies of the first, put under
        /// the same parent. A stack with no controller at all gets a bare one as the first.
        /// Controllers beyond length are kept; SortAndRefreshCards hides those left unbound.
        /// </summary>
        public void PrepareAttachedCardsCount(int length)
        {
            if (AttachedCards == null)
            {
                AttachedCards = new List<TCtrl>(GetComponentsInChildren<TCtrl>(true));
            }

            if (AttachedCards.Count == 0 && length > 0)
            {
                var cardObject = new GameObject(typeof(TCtrl).Name);
                cardObject.transform.SetParent(transform, false);
                AttachedCards.Add(cardObject.AddComponent<TCtrl>());
            }

            for (int i = AttachedCards.Count; i < length; i++)
            {
                GameObject template = AttachedCards[0].gameObject;
                GameObject copy = Instantiate(template, template.transform.parent, false);
                AttachedCards.Add(copy.GetComponent<TCtrl>());
            }
        }

        /// <summary>
        /// Orders the bound controllers with SortCards by moving each, in order, to the end of its
        /// parent, and relinks each one so it redraws from its card's current data. A locked hero
        /// card is hidden; every other bound card is shown.
        /// </summary>
        private void SortAndRefreshCards()
        {
            var boundCards = new List<TCtrl>(_cardControllerByCardID.Values);
            boundCards.Sort((a, b) => SortCards(GetCachedCard(a.LinkedCardID), GetCachedCard(b.LinkedCardID)));

            int ownedCards = 0;
            foreach (TCtrl cardController in boundCards)
            {
                ICard<TID> card = GetCachedCard(cardController.LinkedCardID);
                bool owned = card.IData != null && card.IData.Owned;
                if (owned)
                {
                    ownedCards++;
                }

                bool hidden = !card.Unlocked && !owned && IsHideWhenLocked(card);
                cardController.gameObject.SetActive(!hidden);
                cardController.transform.SetAsLastSibling();
                cardController.LinkCard(cardController.LinkedCardID);
            }

            // Copies left over from PrepareAttachedCardsCount hold no card.
            foreach (TCtrl cardController in AttachedCards)
            {
                if (!_cardControllerByCardID.ContainsValue(cardController))
                {
                    cardController.gameObject.SetActive(false);
                }
            }

            if (CardStats != null)
            {
                CardStats.text = ownedCards + "/" + boundCards.Count;
            }
        }
    }
}

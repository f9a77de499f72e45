/*
 * Scrolls the album's vertical list so the first of a queue of newly won cards comes into view,
 * then opens that card as if it had been tapped. SetNewCards fills the queue, or hides the button
 * when there is nothing new. The button's click works out a target offset for the content and
 * starts a coroutine that moves the content there frame by frame. Each static CharacterCardData
 * new-state cancel drops the head of the queue, and the button hides itself once the queue is
 * empty.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.LeveledCards;
using DorlaVia.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
{
    [RequireComponent(typeof(Button))]
    public class AlbumSelectedCardScroller : MonoBehaviour
    {
        /// <summary>
        /// Content movement per second in anchored units; at 80 and 60 frames per second, each
        /// frame moves the content about 1.33 units.
        /// </summary>
        public float ScrollSpeed = 80f;
        /// <summary>
        /// The coroutine stops once the content is no farther than this from its target.
        /// </summary>
        public float DistanceToStop = 10f;

        public ScrollRect Scroller;
        public RectTransform ContentPanel;

        public PlayerCardController PlayerCardToScrollTo;
        public List<PlayerCardController> NewCards;

        private Button _button;
        private Coroutine _scrollCoroutine;

        private void Awake()
        {
            _button = GetComponent<Button>();
        }

        private void OnEnable()
        {
            // These subscriptions pair with the removals in OnDisable, so a hidden button keeps no
            // handler on the static card event.
            _button.onClick.AddListener(ScrollToObject);

            CharacterCardData.OnNewStateCancel += OnNewStateCancel;
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(ScrollToObject);

            CharacterCardData.OnNewStateCancel -= OnNewStateCancel;
        }

        public void SetNewCards(List<PlayerCardController> newCards)
        {
            // A null or empty list hides the button and leaves any earlier queue in place.
            if (newCards == null || newCards.Count == 0)
            {
                gameObject.SetActive(false);
                return;
            }

            NewCards = newCards;
        }

        private void ScrollToObject()
        {
            // The head of the queue is always the target; it changes only when a new-state cancel
            // removes it.
            PlayerCardToScrollTo = NewCards[0];

            if (PlayerCardToScrollTo == null)
            {
                return;
            }

            var playerCardRectTransform = PlayerCardToScrollTo.GetComponent<RectTransform>();
            // Forces a layout pass so the card's world position matches the current layout before
            // it is converted.
            Canvas.ForceUpdateCanvases();

            // Convert the scroll rect position to contain localPosition instead of anchoredPosition (and now they can be compared!).
            // Then compare, and produce a resulting vector for the scroll rect to move to to center in on the target.
            // Note - this scrolling function assumes that the scrollrect, child, and target all have the same anchor settings.
            var contentLocalPosition = (Vector2)Scroller.transform.InverseTransformPoint(ContentPanel.position) - (Vector2)Scroller.transform.InverseTransformPoint(playerCardRectTransform.position);

            // Start scroll towards that position (offset by part of the card height)
            if (_scrollCoroutine != null)
            {
                StopCoroutine(_scrollCoroutine);
            }

            _scrollCoroutine = StartCoroutine(ScrollTowardsTheCard(ContentPanel.anchoredPosition.WithY(contentLocalPosition.y - 0.7f * playerCardRectTransform.rect.height), PlayerCardToScrollTo));
        }

        private IEnumerator ScrollTowardsTheCard(Vector2 to, PlayerCardController selectedPlayerCard)
        {
            // A negative normalized position would end the loop below at once, so it is pulled
            // back to 0.1 first.
            if (Scroller.verticalNormalizedPosition < 0f)
            {
                Scroller.verticalNormalizedPosition = 0.1f;
            }

            while (Vector2.Distance(ContentPanel.anchoredPosition, to) > DistanceToStop)
            {
                // Stops early once the content has gone past the bottom edge.
                if (Scroller.verticalNormalizedPosition < 0f)
                {
                    break;
                }

                ContentPanel.anchoredPosition = Vector2.MoveTowards(ContentPanel.anchoredPosition, to, ScrollSpeed * Time.deltaTime);
                yield return null;
            }

            // Runs whether the loop reached its target or broke out early.
            selectedPlayerCard.OnCardClicked();
        }

        private void OnNewStateCancel(CharacterCardData data)
        {
            // Removes the head whichever card the data belongs to, so cancels are expected to
            // arrive in the same order as the queue.
            NewCards.RemoveAt(0);

            if (NewCards.Count == 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}

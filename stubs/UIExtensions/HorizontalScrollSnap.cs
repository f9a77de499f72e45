// Stand-in for Unity UI Extensions' HorizontalScrollSnap (UnityEngine.UI.Extensions): a paged
// horizontal scroller held as state — the current page, the number of reachable pages — that reports
// each page change through OnSelectionPageChangedEvent. Nothing is drawn or dragged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable]
        public class SelectionPageChangedEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private SelectionPageChangedEvent m_OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

        /// <summary>How many pages (from the first) can be reached; 0 puts no limit.</summary>
        public int MaxPages;

        public SelectionPageChangedEvent OnSelectionPageChangedEvent
        {
            get { return m_OnSelectionPageChangedEvent; }
            set { m_OnSelectionPageChangedEvent = value; }
        }

        /// <summary>The page shown.</summary>
        public int CurrentPage { get; private set; }

        /// <summary>Moves to the page (kept within the reachable pages) and reports it.</summary>
        public void GoToScreen(int screenIndex)
        {
            CurrentPage = Clamp(screenIndex);
            m_OnSelectionPageChangedEvent.Invoke(CurrentPage);
        }

        /// <summary>Lays the pages out again: the current page is brought back within the reachable pages.</summary>
        public void UpdateLayout()
        {
            int page = Clamp(CurrentPage);
            if (page != CurrentPage)
            {
                GoToScreen(page);
            }
        }

        private int Clamp(int page)
        {
            if (MaxPages > 0 && page > MaxPages - 1)
            {
                page = MaxPages - 1;
            }
            return page < 0 ? 0 : page;
        }
    }
}

using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// A touch button that is held: IsDown from the pointer going down until it goes up, and
    /// OnClickEvent when it goes down.
    /// </summary>
    public class PointerDownListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public Action OnClickEvent;

        public bool IsDown { get; private set; }

        public void OnPointerDown(PointerEventData eventData)
        {
            IsDown = true;
            if (OnClickEvent != null)
            {
                OnClickEvent();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            IsDown = false;
        }

        private void OnDisable()
        {
            IsDown = false;
        }
    }
}

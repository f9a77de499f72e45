/*
 * An image with an on and an off look: setting the state swaps the image's sprite between OnSprite
 * and OffSprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Graphic
{
    public class ToggleImage : MonoBehaviour
    {
        /// <summary>
        /// The image whose sprite is swapped; the Image on this object when left empty.
        /// </summary>
        public Image Image;
        public Sprite OnSprite;
        public Sprite OffSprite;

        [SerializeField]
        private bool _state;

        public bool State
        {
            get { return _state; }
            set { SetState(value); }
        }

        protected virtual void Awake()
        {
            if (Image == null)
            {
                Image = GetComponent<Image>();
            }
            ApplyState();
        }

        public void SetState(bool state)
        {
            _state = state;
            ApplyState();
        }

        private void ApplyState()
        {
            if (Image != null)
            {
                Image.sprite = _state ? OnSprite : OffSprite;
            }
        }
    }
}

/*
 * Marks a collectible power-up. Any collider entering its trigger makes it raise OnCollision with
 * its own GameObject and its current Effect, and the subscriber decides the outcome. Reset moves
 * it, swaps its effect and icon, and puts its shadow back at FloorY.
 */
using UnityEngine;
using DorlaVia.ExtensionMethods;
using UnityEngine.UI;

namespace Assets.Scripts.Objects.PowerUp
{
    [RequireComponent(typeof(Collider2D))]
    public class PowerUpController : MonoBehaviour
    {
        #region Fields

        public delegate void OnCollisionAction(GameObject powerUp, Effect effect);

        public event OnCollisionAction OnCollision;

        public SpriteRenderer PowerUpIcon;
        public Effect Effect;

        public Transform ShadowTransform;
        [HideInInspector]
        public float FloorY;

        private Transform _trans;

        #endregion

        void Awake()
        {
            _trans = transform;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (OnCollision != null)
                OnCollision(this.gameObject, Effect);
        }

        /// <summary>
        /// The shadow is placed after the power-up moves, so a shadow carried along by this
        /// transform is put back at FloorY. The caller sets FloorY first.
        /// </summary>
        public void Reset(Vector3 position, Effect effect)
        {
            _trans.position = position;

            Effect = effect;
            PowerUpIcon.sprite = effect.IconSprite;

            if (ShadowTransform != null)
            {
                ShadowTransform.position = ShadowTransform.position.WithY(FloorY);
            }
        }
    }
}

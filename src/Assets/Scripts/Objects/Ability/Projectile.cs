/*
 * Ability projectile that reports its collisions to the spawning controller, tagged with the index
 * it was given in Init. When enabled with an ignore list already set, it turns off physics
 * contacts between its own collider and each listed collider, logging an error for null entries.
 */
using UnityEngine;

namespace Assets.Scripts.Objects.Ability {
	public class Projectile : MonoBehaviour, SpawnedItemByAbility {
		private int index;

		private Collider2D colliderOfPrejectile;

		private AbilityControllerBase owner;

		private Collider2D[] toIgnor;

		private void OnEnable() {
			colliderOfPrejectile = GetComponent<Collider2D>();
			if (colliderOfPrejectile && toIgnor != null) {
				for (int i = 0; i < toIgnor.Length; i++) {

					if (toIgnor[i] != null) {
						Physics2D.IgnoreCollision(colliderOfPrejectile, toIgnor[i]);
					} else {
						Debug.LogError("Null collider");
					}
				}
			}
		}
		void OnCollisionEnter2D(Collision2D coll) {
			if (owner) {
				// The index lets the owner tell which of its spawned items was hit.
				owner.ChildCollision(index, coll);
			}
		}
		#region SpawnedItemByAbility
		public void Init(int index, Collider2D[] toIgnor, AbilityControllerBase owner, object contex = null) {
			colliderOfPrejectile = GetComponent<Collider2D>();

			this.toIgnor = toIgnor;
			this.index = index;
			this.owner = owner;
		}
		#endregion
	}
}

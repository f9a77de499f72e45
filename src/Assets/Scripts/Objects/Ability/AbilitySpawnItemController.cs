/*
 * Runs a spawning ability each time its object is enabled: it finds the opponent, positions
 * itself, plays the owner's hit animation and start sound, then a coroutine creates one item and
 * deactivates the object after duration seconds. Disabling plays the removal sound, restores the
 * rotation captured in Initialize and destroys every item still alive, so each enable and disable
 * pair brackets one use. Initialize must run before the first enable, because OnEnable does
 * nothing while AbilitySetup or Origin is null. Each spawned item that implements
 * SpawnedItemByAbility receives its list index, the owner's and the ball's colliders to ignore,
 * and this controller as owner.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Objects.Player;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability {
	public class AbilitySpawnItemController : AbilityControllerBase {
		/// <summary>
		/// Default spawn centre; with the Global type the offset is used as it stands, as a world
		/// position.
		/// </summary>
		public AbilityPosition CenterSpawnPosition = new AbilityPosition(new Vector3(0, 5, 0), AbilityPositionType.Global);
		public GameObject[] itemsToSpawn;
		public float duration = 1.5f;

		public int CountSpawned = 1;

		public AudioClip RemovedItem;

		/// <summary>
		/// Instances created by Spawn; entries may already be destroyed elsewhere, hence the null
		/// check on cleanup.
		/// </summary>
		private List<GameObject> _spawnedItem = new List<GameObject>();

		private Quaternion _originalRotation;

		private Vector3 _actualCentralPosition;

		private PlayerController _opponent;

		private List<Collider2D> _collidersToIgnore;

		protected override void OnEnable() {
			if (AbilitySetup != null && Origin != null) {
				//Find opponent
				if (MatchManager.PlayerRightController != Origin) {
					_opponent = MatchManager.PlayerRightController;

				} else {
					_opponent = MatchManager.PlayerLeftController;

				}

				SetupPosition();
				IgnoreCollision();

				Origin.PlayHitAnimation();

				if (StartSound) {
					SoundManager.PlaySFX(StartSound);
				}

				StartCoroutine(SpawnAndDesrtoy());
			}
		}
		protected override void OnDisable() {
			if (RemovedItem) {
				SoundManager.PlaySFX(RemovedItem);
			}
			// Undoes any rotation applied while active, using the value captured once in
			// Initialize.
			base.transform.rotation = _originalRotation;
			foreach (GameObject o in _spawnedItem) {
				if (o != null) {
					Destroy(o.gameObject);
				}
			}
			_spawnedItem.Clear();
		}

		public override void Initialize(Ability abilitySetup, SoccerMatchManager.MatchManager mm, PlayerController origin) {

			base.Initialize(abilitySetup, mm, origin);

			// Captured once here so every later disable can return to it.
			_originalRotation = transform.rotation;
		}
		IEnumerator SpawnAndDesrtoy() {
			Spawn();
			yield return new WaitForSeconds(duration);
			// Deactivating triggers OnDisable, which destroys the spawned items, so duration is
			// effectively the item lifetime.
			gameObject.SetActive(false);
		}
		public void Spawn() {
			GameObject gameObject;
			// With zero or one prefab, index 0 is used; with two or more, one is picked at random,
			// since integer Random.Range excludes its upper bound (three prefabs give 0, 1 or 2).
			if (itemsToSpawn.Length < 2) {
				if (itemsToSpawn.Length < 1 || itemsToSpawn[0] == null) {
					Debug.LogError("Not setted projectiles on " + base.gameObject.name);
					return;
				}

				gameObject = itemsToSpawn[0].gameObject;
			} else {
				int random = UnityEngine.Random.Range(0, itemsToSpawn.Length);
				if (itemsToSpawn[random] == null) {
					Debug.LogError("Not setted projectiles on position " + random + " on object" + base.gameObject.name);
					return;
				}
				gameObject = itemsToSpawn[random].gameObject;
			}

			GameObject newObj = GameObject.Instantiate(gameObject, _actualCentralPosition, Quaternion.identity);
			_spawnedItem.Add(newObj);
			// Index is the new item's position in the list; it stays valid because the list only
			// grows until OnDisable clears it.
			int index = _spawnedItem.Count - 1;

			SpawnedItemByAbility ac = newObj.GetComponent<SpawnedItemByAbility>();
			if (ac != null) {
				ac.Init(index, _collidersToIgnore.ToArray(), this);
			}
			// Activated explicitly, after Init, so a prefab stored inactive still appears and
			// turns off its collisions with the colliders it was given.
			newObj.gameObject.SetActive(true);
		}

		protected override void SetupPosition() {
			_actualCentralPosition = CalcPosition(CenterSpawnPosition);
			this.transform.position = _actualCentralPosition;
		}

		/// <summary>
		/// OwnerLocal and OpponentLocal add the offset to that player's position; example: owner at
		/// (2,1,0) with offset (0,5,0) gives (2,6,0). If that player is missing, or the type is
		/// Global, the raw offset is returned.
		/// </summary>
		private Vector3 CalcPosition(AbilityPosition position) {
			switch (position.type) {
				case AbilityPositionType.OwnerLocal:
					if (Origin!=null) {
						return Origin.transform.position + position.position;
					}
					break;
				case AbilityPositionType.OpponentLocal:
					if (_opponent != null) {
						return _opponent.transform.position + position.position;
					}


					break;
				default:
					break;
			}
			return position.position;

		}

		private void IgnoreCollision() {

			_collidersToIgnore = new List<Collider2D>();
			Collider2D[] originColliders = Origin.GetComponentsInChildren<Collider2D>();
			if (originColliders != null) {
				_collidersToIgnore.AddRange(originColliders);
			}

			Collider2D ballCollider = MatchManager.BallController.GetComponent<Collider2D>();
			if (ballCollider) {
				_collidersToIgnore.Add(ballCollider);
			}

		}
	}
}

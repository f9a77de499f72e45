/*
 * Drives the match ball's physics reactions: collisions play impact sounds scaled by impact
 * strength and raise events for the crossbar, goal and ground, while kicks and resets change the
 * rigidbody's motion. A lazily created StrangeIoC signal announces trajectory changes; collisions
 * and velocity removal dispatch it at once, whereas kicks and resets set a flag that LateUpdate
 * promotes and the next Update dispatches. It also switches between regular and fire trails and
 * particles and tints the highlight and ball sprites.
 */
using Assets.Scripts.AI;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Player;
using DorlaVia.ExtensionMethods;
using strange.extensions.signal.impl;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Objects {
	public class BallController : Phys2DObjectController, IBallStateProvider {
		/// <summary>
		/// Hashed once so triggering the hit animation avoids a string lookup each time.
		/// </summary>
		private int _ballHitAnimHash = Animator.StringToHash("BallHit");

		public delegate void OnBoundaryCollisionAction();
		public delegate void OnBrankaCollisionAction();
		public delegate void OnBrvnoCollisionAction(Vector2 reflectNormal, Vector2 contactPoint);

		/// <summary>
		/// Both thresholds are compared against the squared relative speed of a collision; they
		/// must differ, since their gap is inverted for the volume ramp.
		/// </summary>
		public float SoundMinRelativeVelocity = 5f;
		public float SoundFullVolumeAtVelocity = 30f;

		private Signal _onBallTrajectoryChange;
		/// <summary>
		/// Created on first access, so until something asks for it every dispatch below is skipped.
		/// </summary>
		public Signal OnBallTrajectoryChange {
			get {
				if (_onBallTrajectoryChange == null) {
					_onBallTrajectoryChange = new Signal();
				}
				return _onBallTrajectoryChange;
			}
		}


		public event OnBrvnoCollisionAction OnBrvnoCollision;
		public event OnBrankaCollisionAction OnBrankaCollision;
		public event OnBoundaryCollisionAction OnBoundaryCollision;

		//Particles
		[Header("Particles")]
		public ParticleSystem ExplosionParticles;
		public ParticleSystem RegularParticles;
		public ParticleSystem FireParticles;

		//Trails
		[Header("Trails")]

		public TrailRenderer RegularTrail;
		public TrailRenderer FireTrail;
		[SerializeField]
		Animator _ballHitAnimator;

		public float TrailTransitionTime = 5f;

		private TrailRenderer _currentTrail;

		private float _oneOverDeltaVelocity;
		private float _regularStartWidth;
		private float _fireStartWidth;

		private Coroutine _currentCoroutine;
		private bool _gravityChangeActive;

		public Color RegularColor;
		public Color Player1Color;
		public Color Player2Color;

		public SpriteRenderer OverHighLight;
		public SpriteRenderer Ball;

		[Range(-1f, 1f)]
		public float BallColorCorrection;
		private Sprite deafultBall;
		TransitionTo _currentTransition;

		public PlayerController CurrentTrailTrigger {
			get;
			set;
		}

		/// <summary>
		/// Two-stage flag: kicks and resets set the second one, LateUpdate moves it to this one,
		/// and the next Update dispatches.
		/// </summary>
		private bool _triggerTrajectoryChanged;
		private bool _trajectoryChanged;

		protected override void Awake() {
			base.Awake();

			UpdateDeltaVelocity();

			if (RegularTrail != null) {
				_regularStartWidth = RegularTrail.startWidth;
				_currentTrail = RegularTrail;
			}
			if (FireTrail != null) {
				_fireStartWidth = FireTrail.startWidth;
			}

			_currentTransition = TransitionTo.NONE;
		}

		void OnCollisionEnter2D(Collision2D other) {
			float relativeVelocity = other.relativeVelocity.sqrMagnitude;
			// Example with the defaults: a squared speed of 17.5 gives (17.5 − 5) / 25 = 0.5 of
			// the SFX volume; from 30 upward full volume is used, and at 5 or below no sound plays
			// and no event is raised.
			if (relativeVelocity > SoundMinRelativeVelocity) {
				float volume = SoundManager.GetVolumeSFX();
				if (relativeVelocity < SoundFullVolumeAtVelocity) {
					float perc = (relativeVelocity - SoundMinRelativeVelocity) * _oneOverDeltaVelocity;
					volume *= perc;
				}

				if (other.gameObject.CompareTag("BrankaBar")) {
					SoundManager.PlaySFX(SoundModel.Instance.CrossBarHit, false, 0f, volume);

					//Calculate reflect normal
					Vector2 normal = other.contacts[0].normal;
					// The negated contact normal is passed on as reflect normal, together with the
					// first contact point.
					Vector2 reflectNormal = new Vector2(-normal.x,-normal.y);

					if (OnBrvnoCollision != null) {
						OnBrvnoCollision(reflectNormal,other.contacts[0].point);
					}

				} else if (other.gameObject.CompareTag("Branka")) {
					// Goal hits raise the event but play no sound here.
					if (OnBrankaCollision != null) {
						OnBrankaCollision();
					}
				} else if (other.gameObject.CompareTag("Ground")) {
					SoundManager.PlaySFX(SoundModel.Instance.BallHit, false, 0f, volume);
					if (OnBoundaryCollision != null) {
						OnBoundaryCollision();
					}
				} else if (other.gameObject.CompareTag("Player")) {
					SoundManager.PlaySFX(SoundModel.Instance.BallPlayerHit, false, 0f, volume);
					PlayHitAnimation();
				}

			}
			// Dispatched for every collision, including ones too soft to make a sound.
			if (_onBallTrajectoryChange != null) {
				_onBallTrajectoryChange.Dispatch();
			}
		}

		private void PlayHitAnimation()
		{
			if(_ballHitAnimator != null)
			{
				_ballHitAnimator.SetTrigger(_ballHitAnimHash);
			}
		}

		void OnCollisionExit2D(Collision2D other) {
			if (_onBallTrajectoryChange != null) {
				_onBallTrajectoryChange.Dispatch();
			}
		}

		void OnDestroy() {
			// Drops all listeners so none keeps a reference past the ball's destruction.
			if (_onBallTrajectoryChange != null) {
				_onBallTrajectoryChange.RemoveListenerAll();
				_onBallTrajectoryChange = null;
			}
		}

		void LateUpdate() {
			// Moving the flag here delays the dispatch to the following frame's Update, after a
			// physics step has had the chance to apply a pending force.
			if (_trajectoryChanged) {
				_trajectoryChanged = false;
				_triggerTrajectoryChanged = true;
			}
		}

		void Update() {
			if (_triggerTrajectoryChanged) {
				if (_onBallTrajectoryChange != null) {
					_onBallTrajectoryChange.Dispatch();
				}
				_triggerTrajectoryChanged = false;
			}
		}

		private void UpdateDeltaVelocity() {
			_oneOverDeltaVelocity = 1f / (SoundFullVolumeAtVelocity - SoundMinRelativeVelocity);
		}

		IEnumerator MakeTrailsTransition(TrailRenderer newTrail, float defaultWidth, TransitionTo intendedTransition) {
			_currentTransition = intendedTransition;

			float elapsedTime = 0f;

			float trailStartWidth = _currentTrail.startWidth;
			while (elapsedTime < TrailTransitionTime) {
				_currentTrail.startWidth = Mathf.Lerp(trailStartWidth, 0f, (elapsedTime / TrailTransitionTime));
				elapsedTime += Time.deltaTime;
				yield return null;
			}
			_currentTrail.gameObject.SetActive(false);
			_currentTrail.startWidth = defaultWidth;
			_currentTrail = newTrail;
			_currentCoroutine = null;

			_currentTransition = TransitionTo.NONE;
		}

		public Vector3 Position {
			get {
				return LocalPosition;
			}
		}


		public void KickBall(Vector2 force) {
			// Velocity is cleared first so the new path depends only on this force, not on prior
			// motion.
			_rigidBody.velocity = Vector2.zero;
			_rigidBody.AddForce(force);
			PlayHitAnimation();
			_trajectoryChanged = true;
		}

		public void KickBallVelocity(Vector2 velocity) {
			_rigidBody.velocity = velocity;
			PlayHitAnimation();
			_trajectoryChanged = true;
		}

		public override void ResetObject() {
			base.ResetObject();
			StartCoroutine(ResetTrailRenderer());
			_trajectoryChanged = true;
		}

		public override void ResetObject(Vector2 addedOffset) {
			base.ResetObject(addedOffset);
			StartCoroutine(ResetTrailRenderer());
			_trajectoryChanged = true;
		}

		/// <summary>
		/// Reset trail renderer by setting it's time to 0 and back to it's original
		/// value;
		/// </summary>
		IEnumerator ResetTrailRenderer() {
			// Setting time to 0 empties the trail so the jump to the reset position is not drawn;
			// the original time returns after 0.1 s.
			if (_currentTrail!=null) {
				float trailTime = _currentTrail.time;
				// A reset already in progress keeps the original time and restores it.
				if (trailTime <= 0f) {
					yield break;
				}
				_currentTrail.time = 0;
				yield return new WaitForSeconds(0.1f);
				_currentTrail.time = trailTime;
			}
		}

		public void ApplyUpForce(float force) {
			_rigidBody.AddForce(new Vector2(0, force));
			_trajectoryChanged = true;
		}

		/// <summary>
		/// Dispatches the signal immediately rather than through the deferred flag.
		/// </summary>
		public void HalveVelocity() {
			_rigidBody.velocity /= 4;
			if (_onBallTrajectoryChange != null) {
				_onBallTrajectoryChange.Dispatch();
			}
		}
		#region Trails
		public void GoalExplosion() {
			ExplosionParticles.Emit(30);
		}

		enum TransitionTo {
			NONE,
			FIRE,
			REGULAR,
			PLAYER1,
			PLAYER2,
		}

		public void EnableFireTrail(PlayerController player) {
			// Records which player lit the fire; the regular trail is left as it is here.
			CurrentTrailTrigger = player;

			if (FireParticles != null) {
				FireParticles.gameObject.SetActive(true);
			}
			if (FireTrail != null) {
				FireTrail.gameObject.SetActive(true);
			}
			if (RegularParticles != null) {
				RegularParticles.gameObject.SetActive(false);
			}
		}

		public void EnableRegularTrail() {
			// Cleared even when RegularTrail is missing and the method returns early.
			CurrentTrailTrigger = null;

			if (RegularTrail == null) {
				return;
			}

			if (RegularParticles != null) {
				RegularParticles.gameObject.SetActive(true);
			}
			if (FireParticles != null) {
				FireParticles.gameObject.SetActive(false);
			}
			if (FireTrail != null) {
				FireTrail.gameObject.SetActive(false);
			}
			if (OverHighLight) {
				OverHighLight.color = RegularColor;
			}
			// The regular trail becomes current again, which is the one ResetTrailRenderer acts
			// on.
			_currentTrail = RegularTrail;

			RegularTrail.gameObject.SetActive(true);
			if (Ball) {
				Ball.color = Color.white;

			}
		}
		#endregion

		#region KiK
		public void KickTowardsObject(Vector3 goal, float forceMultiplicator) {
			RemoveVelocity();

			// Normalised so forceMultiplicator alone sets the magnitude; if the goal coincides
			// with the ball, the direction becomes zero and no force is added.
			Vector3 forceDir = goal - transform.position;
			forceDir.Normalize();

			_rigidBody.AddForce(forceDir * forceMultiplicator);
			_trajectoryChanged = true;
		}

		/// <summary>
		/// Also stops spin and dispatches the trajectory signal at once.
		/// </summary>
		public void RemoveVelocity() {
			_rigidBody.velocity = Vector3.zero;
			_rigidBody.angularVelocity = 0f;
			if (_onBallTrajectoryChange != null) {
				_onBallTrajectoryChange.Dispatch();
			}
		}
		#endregion

		public void SetGravityScale(float scale) {
			_rigidBody.gravityScale = scale;
		}

		public float GetGravityScale() {
			return _rigidBody.gravityScale;
		}
	}
}

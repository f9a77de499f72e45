/*
 * Shows an aim sprite on the ball while the kick calculator reports it in range, and hides it
 * otherwise. Each frame it rotates the sprite to the kick angle, moves it onto the ball with z
 * dropped to 0, and scales it linearly between MinScale and MaxScale by where the kick force falls
 * between MinForce and MaxForce. The reciprocal of the force range and the scale difference are
 * cached in Start and refreshed in OnValidate so inspector edits take effect.
 */
using Assets.Scripts.Objects.Player;
using UnityEngine;

namespace Assets.Scripts.Objects {
	[RequireComponent(typeof(SpriteRenderer))]
	public class BallAim : MonoBehaviour {

		public KickCalculator KickCalk;

		public GameObject Ball;

		public Vector2 MinScale = new Vector2(0.4f, 0.4f);

		public Vector2 MaxScale = new Vector2(1f, 1f);

		public float MaxForce = 500f;

		public float MinForce = 250f;

		private SpriteRenderer _sprite;

		private Vector3 _helperRotVec3;
		private Vector3 _helperScaleVec3;

		private Vector2 _scaleDelta;
		private float _oneOverForceDelta;

		// Use this for initialization
		void Awake() {
			_sprite = GetComponent<SpriteRenderer>();

			_helperRotVec3 = new Vector3();
			_helperScaleVec3 = new Vector3();
		}

		// Use this for initialization
		void Start() {
			// MaxForce must differ from MinForce, otherwise this reciprocal is infinite.
			_oneOverForceDelta = 1f / (MaxForce - MinForce);
			_scaleDelta = MaxScale - MinScale;
		}

		void OnValidate() {
			_oneOverForceDelta = 1f / (MaxForce - MinForce);
			_scaleDelta = MaxScale - MinScale;
		}

		// Update is called once per frame
		void Update() {
			if (KickCalk.InRange) {
				_sprite.enabled = true;

				// Converts the radian kick angle to degrees and subtracts 90; an angle of π/2
				// gives a z rotation of 0.
				_helperRotVec3.z = -90 + KickCalk.KickAngle * Mathf.Rad2Deg;

				_sprite.transform.eulerAngles = _helperRotVec3;
				_sprite.transform.position = new Vector2(Ball.transform.position.x, Ball.transform.position.y);
				GetScale(ref _helperScaleVec3);

				_sprite.transform.localScale = _helperScaleVec3;

			} else {
				_sprite.enabled = false;
			}
		}

		private void GetScale(ref Vector3 scale) {
			// Force is mapped to 0–1 and clamped; example with MinForce 250, MaxForce 500 and a
			// kick of 375: ratio 0.5, so the default scale becomes 0.4 + 0.6 × 0.5 = 0.7 on both
			// axes.
			var forceValueRatio = (KickCalk.KickResult.magnitude - MinForce) * _oneOverForceDelta;
			if (forceValueRatio > 1) {
				forceValueRatio = 1;
			} else if (forceValueRatio < 0) {
				forceValueRatio = 0;
			}
			scale.x = MinScale.x + _scaleDelta.x * forceValueRatio;
			scale.y = MinScale.y + _scaleDelta.y * forceValueRatio;
			scale.z = 0;
		}
	}
}

/*
 * Owns the player's and opponent's perk queues and animates icon trails that fly from a player to
 * a target. Each queue is created and filled on its first request, from the MatchManager set in
 * the inspector. A trail flies in a straight accelerating line or in a circular swoop, depending
 * on its start distance. The trail's sprite is then hidden, and the object is destroyed once its
 * trail has faded.
 */
using System.Collections;
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    public class IngamePowersManager : MonoBehaviour
    {
        private IngamePowersContainerPlayer _playerPowers;
        private IngamePowersContainerOpponent _opponentPowers;

        [SerializeField] private GameObject _flyTrailPrefab;

        [SerializeField] private MatchManager _matchManager;
        [SerializeField] private float _flyStartSpeed = 20f;
        [SerializeField] private float _flyAccel = 20f;

        public PowerControllerWithCard GetNextAvailablePerk()
        {
            // Lazy creation means perks are rolled on first use, so MatchManager must be ready by
            // then. Later calls keep drawing from the same queue.
            if (_playerPowers == null)
            {
                _playerPowers = new IngamePowersContainerPlayer();
                _playerPowers.InitializeAvailablePerks(_matchManager, this);
            }

            return _playerPowers.GetNextAvailablePerk();
        }

        public APowerController GetNextAvailableOpponentPerk()
        {
            if (_opponentPowers == null)
            {
                _opponentPowers = new IngamePowersContainerOpponent();
                _opponentPowers.InitializeAvailablePerks(_matchManager, this);
            }

            return _opponentPowers.GetNextAvailablePerk();
        }

        public void CreateFlyTrail(Vector3 origin, Transform target, Sprite iconSprite)
        {
            StartCoroutine(DoFlyTrail(origin, target, iconSprite));
        }

        private IEnumerator DoFlyTrail(Vector3 origin, Transform target, Sprite iconSprite)
        {
            var trailObject = Instantiate(_flyTrailPrefab, origin, Quaternion.identity);

            var spriteRenderer = trailObject.GetComponentInChildren<SpriteRenderer>();
            spriteRenderer.sprite = iconSprite;
            spriteRenderer.enabled = true;

            // The squared distance is compared with 2.5, so targets farther than about 1.58 units
            // fly straight and nearer ones swoop around a pivot.
            if (Vector3.SqrMagnitude(target.position - origin) > pivotMinDistanceFromOrigin)
            {
                yield return FlyToTargetStraight(trailObject, origin, target);
            }
            else
            {
                yield return FlyToTargetCircular(trailObject, origin, target);
            }

            spriteRenderer.enabled = false;

            var trailRenderer = trailObject.GetComponent<TrailRenderer>();
            if (trailRenderer != null)
            {
                // Stopping emission, then waiting the trail's lifetime in real time, lets the
                // drawn trail fade even while timeScale is changed before the object is destroyed.
                trailRenderer.emitting = false;
                yield return new WaitForSecondsRealtime(trailRenderer.time);
            }

            Destroy(trailObject);
        }

        private IEnumerator FlyToTargetStraight(GameObject trailObject, Vector3 origin, Transform target)
        {
            var elapsedTime = 0f;
            // Ends once within 0.1 units of the target (squared 0.01). The target may move, so its
            // position is read every frame.
            while (Vector3.SqrMagnitude(trailObject.transform.position - target.position) > 0.01)
            {
                yield return null; // wait for next frame to let the trail be rendered

                elapsedTime += Time.deltaTime;

                // Distance from origin is v*t + a*t*t, recomputed from the start each frame rather
                // than stepped. At 0.5 s with defaults: 20*0.5 + 20*0.25 = 15 units. MoveTowards
                // clamps it at the target.
                trailObject.transform.position = Vector3.MoveTowards(origin, target.position,
                    _flyStartSpeed * elapsedTime + _flyAccel * elapsedTime * elapsedTime);
            }
        }

        private const float pivotMinDistanceFromOrigin = 2.5f;
        private const float pivotVerticalMax = 3f;
        private const float speed = 2.5f;
        private const float spinAngle = 180f;

        private IEnumerator FlyToTargetCircular(GameObject trailObject, Vector3 startPos, Transform target)
        {
            var trail = trailObject.transform;

            var pivot = GeneratePivot(startPos);
            var startingVec = startPos - pivot;
            var sign = Mathf.Sign(Random.Range(-1f, 1f));

            // t grows by 2.5 per second, so the swoop lasts about 0.4 s whatever the frame rate.
            for (var t = 0f; t < 1f; t += speed * Time.deltaTime)
            {
                var square = t * t;
                var cubic = t * t * t;

                // The cubic angle and quadratic lerp weight start slowly. Early on the icon mostly
                // circles the pivot (up to 180 degrees), and late it is pulled onto the target.
                var currentAngle = cubic * spinAngle;
                // A random sign picks clockwise or counter-clockwise around the screen's Z axis.
                var posOnCircle = pivot + Quaternion.AngleAxis(sign * currentAngle, Vector3.back) * startingVec;

                var newPos = Vector3.Lerp(posOnCircle, target.transform.position, square);
                trail.position = newPos;

                yield return null;
            }
        }

        private Vector3 GeneratePivot(Vector3 startPos)
        {
            var absXPos = Mathf.Abs(startPos.x);
            return new Vector3(
                Mathf.Sign(startPos.x) * Random.Range(pivotMinDistanceFromOrigin, absXPos - pivotMinDistanceFromOrigin),
                pivotVerticalMax * Random.Range(-1f, 1f), 0);
        }
    }
}

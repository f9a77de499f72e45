/*
 * Runs the power-up and ability side of a match. A repeating spawn coroutine takes power-ups from
 * a pool and places them at random points in SpawnRectangle. When one is hit, its effect goes to
 * the player who last touched the ball or to that player's opponent, unless a shield blocks it.
 * Each player's ability charger fills only while the match is Playing, and a ready charger plus
 * that player's ability input restarts the ability object. InstantiateAbilities, or the Left/Right
 * variants, create the ability objects that Update switches on. Shield refills spend diamonds and
 * otherwise open the shop.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using DorlaVia.Utils;
using Belbenix.DataStructures.Pool;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Objects.PowerUp;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Objects.Ability;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards.Characters;
using static Assets.Scripts.Data.GlobalData;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Utils;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Localization;
using Assets.Scripts.Windows;

namespace Assets.Scripts.SoccerMatchManager
{
    public class PowerUpManager : MonoBehaviour
    {
        /// <summary>
        /// Raised after a power-up's effect has been applied and the power-up has gone back to the
        /// pool.
        /// </summary>
        public delegate void OnHitPowerupAction();
        public event OnHitPowerupAction OnHitPowerup;
        
        public BallController BallController;
        public MatchManager MatchManager;
        public GameObject PowerUpPrefab;
        /// <summary>
        /// OnCollisionParticles spawn at the hit point with z forced to 0, TakeTrailPrefab carries
        /// the effect icon to its target, and ShieldPrefab plays on a player whose shield blocked
        /// the effect.
        /// </summary>
        public GameObject OnCollisionParticles;
        public GameObject TakeTrailPrefab;
        public GameObject ShieldPrefab;
        public Button ShieldRefillButton;
        public GameObject ShieldRefillParticles;

        public PlayerController PlayerController1;
        public PlayerController PlayerController2;

        public AbilityCharger Player1AbilityCharger;
        public AbilityCharger Player2AbilityCharger;

        [Header("Shields")] 
        public ShieldDataProvider PlayerShieldDataProvider1;
        public ShieldDataProvider PlayerShieldDataProvider2;

        [Header("SpawnSettings")]
        public Rect SpawnRectangle;
        //Toggle this on and off if powerups are not available at the moment
        private bool _spawningAllowed = false;
        private Coroutine _spawnCoroutine;
        /// <summary>
        /// Assigning true starts the spawn coroutine. Reading returns the stored flag, which the
        /// coroutine checks again on every pass.
        /// </summary>
        public bool SpawningAllowed
        {
            get { return _spawningAllowed; }
            set
            {
                SetSpawningAllowed(value);
            }
        }
        public float FloorY;
        

        [Header("Effects")]
        public PowerUpPreset PowerUpPreset;
        /// <summary>
        /// Pool of power-up objects built by InstanciatePowerUp; its count of active items caps how
        /// many power-ups are on the pitch at once.
        /// </summary>
        private TrackingPool<GameObject> _powerupPool;

        [Header("Abilities")]
        public List<Ability> Abilities = new List<Ability>();

        //Time to spawn power up from removal (seconds)
        public int RespawnTime = 2;
        //Maximum simultaneous powerups on the scene
        public int MaxActivePowerUps = 2;
        /// <summary>
        /// Set by OnBallInteraction from either player's event and cleared by
        /// ResetLastTouchPlayerState; while it is null, a hit power-up is removed without any
        /// effect.
        /// </summary>
        public PlayerController LastTouchPlayer { get; private set; }
        public float BallAbilitySpeed = 0.2f;
        public float TakeTrailFlyTime = 0.5f;

        [Header("Stats")]
        public int LeftPlayerPowerUpsCollected;
        public int RightPlayerPowerUpsCollected;
        public int LeftPlayerDebuffsCollected;
        public int RightPlayerDebuffsCollected;
        public int LeftPlayerAbilityUsed;
        public int RightPlayerAbilityUsed;

        /// <summary>
        /// Diamonds charged by RefillShields for one refill.
        /// </summary>
        private const int SHIELD_REFILL_PRICE = 2;

        /// <summary>
        /// Created by InstantiateAbility and kept inactive until ApplyAbility switches them on.
        /// </summary>
        private AbilityControllerBase _player1Ability;
        private AbilityControllerBase _player2Ability;
        public AbilityControllerBase Player1Ability
        {
            get { return _player1Ability; }
        }

        public AbilityControllerBase Player2Ability
        {
            get { return _player2Ability; }
        }

        /// <summary>
        /// The listener is added here and removed in OnDisable, so disabling and re-enabling the
        /// component never leaves two listeners on the button.
        /// </summary>
        private void OnEnable()
        {
            if (ShieldRefillButton != null)
            {
                ShieldRefillButton.onClick.AddListener(RefillShields);
            }
        }

        private void OnDisable()
        {
            if (ShieldRefillButton != null)
            {
                ShieldRefillButton.onClick.RemoveListener(RefillShields);
            }
        }

        private void Start()
        {
            // The pool builds new power-ups through InstanciatePowerUp when it has none to hand
            // out. Both players report ball touches to the same handler, which keeps
            // LastTouchPlayer current.
            _powerupPool = new TrackingPool<GameObject>(InstanciatePowerUp, 3);
            this.PlayerController1.OnBallInteraction += OnBallInteraction;
            this.PlayerController2.OnBallInteraction += OnBallInteraction;
        }

        private void Update()
        {
            // Chargers fill only during play, but the ready-and-pressed checks below run in every
            // match state.
            if (this.MatchManager.CurrentState == MatchManager.MatchState.Playing)
            {
                if (Player1AbilityCharger != null)
                    Player1AbilityCharger.Charge();

                if (Player2AbilityCharger != null)
                    Player2AbilityCharger.Charge();
            }
            
            // An ability fires when the charger is ready and the player holds the ability action;
            // the charger is restarted before the ability object is switched on.
            if (Player1AbilityCharger != null && Player1AbilityCharger.Ready && PlayerController1.AbilityAction)
            {
                if (PlayerController1.ActiveAbility != null &&
                    PlayerController1.ActiveAbility.Type == AbilityType.Boxer)
                {
                    // Returning here leaves the charger ready and skips the rest of Update for
                    // this frame, including the second player's check.
                    return;
                }
                    LeftPlayerAbilityUsed++;
                Player1AbilityCharger.Restart();
                ApplyAbility(_player1Ability);
            }

            if (Player2AbilityCharger != null && Player2AbilityCharger.Ready && PlayerController2.AbilityAction)
            {
                if (PlayerController2.ActiveAbility != null && 
                    PlayerController2.ActiveAbility.Type == AbilityType.Boxer)
                {
                    // Same early exit for the second player; the charger stays ready.
                    return;
                }
                    RightPlayerAbilityUsed++;
                Player2AbilityCharger.Restart();
                ApplyAbility(_player2Ability);
            }
        }

        private void SetSpawningAllowed(bool allowed)
        {
            _spawningAllowed = allowed;

            if (_spawningAllowed)
            {
                // Each true assignment starts a new SpawnCoroutine; the loop itself stops spawning
                // while SpawningAllowed is false.
                if (_spawnCoroutine != null)
                {
                    StopCoroutine(_spawnCoroutine);
                }
                _spawnCoroutine = StartCoroutine(SpawnCoroutine());
            }
            else
            {
                if (_spawnCoroutine != null)
                {
                    StopCoroutine(_spawnCoroutine);
                    _spawnCoroutine = null;
                }
            }
        }

        private GameObject InstanciatePowerUp()
        {
            // New power-ups start inactive and parented under this manager; AddPowerUpToScene
            // activates them.
            var gameObject = Instantiate(PowerUpPrefab);
            gameObject.SetActive(false);
            var transform = gameObject.GetComponent<Transform>();
            transform.parent = this.transform;
            return gameObject;
        }

        private void AddPowerUpToScene(Vector3 position, Effect effect)
        {
            // This subscribe pairs with the unsubscribe in OnPowerUpCollision, so a pooled object
            // carries exactly one handler each time it is on the pitch.
            GameObject newObject = _powerupPool.Fetch();
            PowerUpController controller = newObject.GetComponent<PowerUpController>();
            controller.FloorY = FloorY;
            controller.Reset(position, effect);
            controller.OnCollision += OnPowerUpCollision;
            newObject.SetActive(true);
        }

        private void OnPowerUpCollision(GameObject powerUp, Effect effect)
        {
            // The order matters: the handler is removed and the effect applied while the power-up
            // still holds its position. Only then is the object hidden and released for reuse, and
            // listeners are told last.
            PowerUpController control = powerUp.GetComponent<PowerUpController>();
            control.OnCollision -= OnPowerUpCollision;
            GameObject gameObject = Instantiate(OnCollisionParticles, new Vector3(powerUp.transform.position.x, powerUp.transform.position.y, 0), Quaternion.identity);
            gameObject.transform.SetParent(this.transform);
            ApplyEffect(effect, powerUp.transform.position);
            powerUp.SetActive(false);
            _powerupPool.Release(powerUp);
            if (OnHitPowerup != null)
            {
                OnHitPowerup();
            }
        }

        private void ShowShieldRefillButton()
        {
            ShieldRefillButton.gameObject.SetActive(true);
        }
        
        private void ApplyEffect(Effect effect, Vector3 origin)
        {
            if (LastTouchPlayer != null)
            {
                // leftTouchedLast means the left player touched last. landsOnLeftPlayer is true exactly when the
                // effect lands on PlayerController1. For example, the right player touching an
                // effect whose SelfEffect is false sends it to the other player, the left one, so
                // landsOnLeftPlayer is true.
                var leftTouchedLast = this.LastTouchPlayer.Equals(PlayerController1);
                var landsOnLeftPlayer = leftTouchedLast && effect.SelfEffect ||
                               !leftTouchedLast && !effect.SelfEffect;
                // Effects marked SelfEffect go to the player who touched last; all others go to
                // the opponent.
                var playerController = effect.SelfEffect ? this.LastTouchPlayer : this.OtherPlayer(this.LastTouchPlayer);
                // A left touch raises a left counter and shows the GoodJob popup at the power-up's
                // origin. A right touch raises RightPlayerDebuffsCollected when the effect lands
                // on the left player and RightPlayerPowerUpsCollected otherwise.
                if (leftTouchedLast)
                {
                    if (landsOnLeftPlayer)
                    {
                        LeftPlayerPowerUpsCollected++;
                    }
                    else
                    {
                        LeftPlayerDebuffsCollected++;
                    }
                    MatchManager.ShowBonusPopup(MatchBonusLocalization.BonusTerm.GoodJob, origin);
                }
                else
                {
                    if (landsOnLeftPlayer)
                    {
                        RightPlayerDebuffsCollected++;
                    }
                    else
                    {
                        RightPlayerPowerUpsCollected++;
                    }
                }

                // The shield is checked on the side the effect lands on: provider 1 for the left
                // player, provider 2 for the right. A successful UseShield plays the shield sound
                // and a trail with the shield animation, then returns before the effect is
                // applied.
                if (effect.NegatedByShield)
                {
                    if (landsOnLeftPlayer)
                    {
                        if (PlayerShieldDataProvider1.UseShield())
                        {
                            SoundManager.PlaySFX(
                                Data.SoundModel.Instance.EffectShield, false);
                            StartCoroutine(CreateTakeTrail(origin, playerController, effect.IconSprite, true));
                            return;
                        }
                    }
                    else
                    {
                        if (PlayerShieldDataProvider2.UseShield())
                        {
                            SoundManager.PlaySFX(
                                Data.SoundModel.Instance.EffectShield, false);
                            StartCoroutine(CreateTakeTrail(origin, playerController, effect.IconSprite, true));
                            return;
                        }
                    }
                }

                // On the unblocked path the icon trail starts flying and the effect is applied at
                // once, not when the trail arrives.
                StartCoroutine(CreateTakeTrail(origin, playerController, effect.IconSprite, false));
                playerController.ApplyPowerUpEffect(effect);
            }
        }

        private void LoadAbilityPrefabs(CharacterCard[] cards)
        {
            // A new dictionary keyed by the card ID string is built on every call, and
            // Dictionary.Add would throw if the same card appeared twice in one call.
            abilities = new Dictionary<string, Ability>();

            for (int i = 0; i < cards.Length; i++)
            {
                GameObject prefab = (GameObject) Resources.Load("Ability/Ability_" + "Mason");
                AbilityControllerBase ability = prefab.GetComponent(typeof(AbilityControllerBase)) as AbilityControllerBase;
                // Every entry gets a 15-second cooldown and a duration from the prefab's
                // AbilityControllerBase, or 3.5 seconds when the prefab has none.
                Ability newAbility = new Ability(AbilityType.None, 15);
                newAbility.AbilityPrefab = prefab;
                newAbility.CoolDown = 15f;
                newAbility.Duration = ability != null ? ability.Duration : 3.5f;
                newAbility.ButtonSprite = LeveledCardPresets.Instance.GetAbilitySprite(cards[i]);

                abilities.Add(cards[i].ID.ToString(), newAbility);
            }
        }

        private Dictionary<string, Ability> abilities;
        private bool IsAbilitiesFieldInstantiate;
        private Ability GetAbility(CharacterCard card)
        {
            // Runs once per manager and sets this card's button sprite on every entry of the
            // inspector Abilities list. The returned Ability comes from the dictionary filled by
            // LoadAbilityPrefabs, and a card missing from it throws KeyNotFoundException.
            if (!IsAbilitiesFieldInstantiate)
            {
                for (int i = 0; i < Abilities.Count; i++)
                {
                    Abilities[i].ButtonSprite = LeveledCardPresets.Instance.GetAbilitySprite(card);
                }

                IsAbilitiesFieldInstantiate = true;
            }

            return abilities[card.ID.ToString()];
        }

        private void ApplyAbility(AbilityControllerBase ability)
        {
            // Switching an active object off first means every use runs the ability's enable logic
            // again, restarting it even while a previous use is still running.
            if (ability.gameObject.activeSelf)
            {
                ability.gameObject.SetActive(false);
            }
            ability.gameObject.SetActive(true);
        }

        /// <summary>
        /// Gets the opposite Player from the one passed in
        /// </summary>
        /// <param name="pController">The original player</param>
        /// <returns>Controller of the opposite player</returns>
        private PlayerController OtherPlayer(PlayerController pController)
        {
            // Any value other than PlayerController1, including null, yields PlayerController1.
            if (pController == PlayerController1)
            {
                return PlayerController2;
            }
            else
            {
                return PlayerController1;
            }
        }

        private IEnumerator WaitAndDeactivate(float time, AbilityControllerBase ability)
        {
            yield return new WaitForSeconds(time);
            ability.gameObject.SetActive(false);
        }

        /// <summary>
        /// Flies a copy of the effect icon from the power-up's position to the target over
        /// TakeTrailFlyTime seconds, with a shield animation on the target when the effect was
        /// blocked.
        /// </summary>
        private IEnumerator CreateTakeTrail(Vector3 origin, PlayerController target, Sprite iconSprite, bool shieldUsed)
        {
            float elapsedTime = 0;
            GameObject shieldObject = null;
            GameObject trailObject = Instantiate(TakeTrailPrefab, origin, Quaternion.identity);
            trailObject.GetComponentInChildren<SpriteRenderer>().sprite = iconSprite;
            // The shield object is parented to the target so it follows the player, and it is
            // destroyed after the length of its animator's current state.
            if (shieldUsed)
            {
                shieldObject = Instantiate(ShieldPrefab, target.transform.position, Quaternion.identity);
                shieldObject.transform.parent = target.gameObject.transform;
                var stateInfo = shieldObject.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0);
                Destroy(shieldObject, stateInfo.length);
            }
            // The target's position is read again each frame, so the icon homes in on a moving
            // player; with TakeTrailFlyTime 0.5 it is halfway after 0.25 s. The loop ends before
            // the blend reaches 1, and a fly time of zero or less destroys the trail at once.
            while (elapsedTime < TakeTrailFlyTime)
            {
                trailObject.transform.position = Vector3.Lerp(origin, target.transform.position, (elapsedTime / TakeTrailFlyTime));
                elapsedTime += Time.deltaTime;                
                yield return null;
            }            
            Destroy(trailObject);
        }

        private IEnumerator SpawnCoroutine()
        {
            while (true)
            {
                // Each pass spawns at most one power-up. That happens only while spawning is
                // allowed, the pool exists, fewer than MaxActivePowerUps are active and a preset
                // is set. With RespawnTime 2 and MaxActivePowerUps 2, two free slots fill on the
                // first pass and on the next one two seconds later.
                if (SpawningAllowed && _powerupPool != null
                    && _powerupPool.ActiveItems.Count < MaxActivePowerUps && PowerUpPreset != null)
                {
                    // A null pick skips this pass.
                    Effect effect = PowerUpPreset.PickEffect(PowerUpPreset.Effects);
                    if (effect != null)
                    {
                        // x and y are drawn uniformly inside SpawnRectangle and z stays 0.
                        Vector3 position = new Vector3(UnityEngine.Random.Range(SpawnRectangle.xMin, SpawnRectangle.xMax), UnityEngine.Random.Range(SpawnRectangle.yMin, SpawnRectangle.yMax));
                        AddPowerUpToScene(position, effect);
                    }
                }
                yield return new WaitForSeconds(RespawnTime);
            }
        }

        public int CurrentLevel
        {
            get;
            set;
        }

        private void OnBallInteraction(PlayerController playerController)
        {
            this.LastTouchPlayer = playerController;
        }

        private void InstantiateAbility(ref AbilityControllerBase abilityRef, PlayerController controller, int qualityDifference)
        {
            // The second player gets no ability until a season beyond the first is unlocked, and
            // the ability reference is left unchanged.
            if (controller.Equals(PlayerController2) && MultiplayerLeaguesManager.Instance.GetLastUnlockedSeasonIndex() < 1)
            {
                return;
            }

            // The dictionary is loaded for this one card just before the lookup, so GetAbility
            // finds its key.
            CharacterCard card = ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>.GetCachedCard(controller.CardID);
            LoadAbilityPrefabs(new CharacterCard[]{card});
            Ability ability = GetAbility(card);

            if (ability != null)
            {
                if (controller.Equals(PlayerController1))
                {
                    Player1AbilityCharger.Initialize(ability, ability.CoolDown);
                }
                else
                {
                    // The second player's cooldown is the base plus a random 1 to 3 seconds. When
                    // qualityDifference is positive it is shortened by a tenth of it, but never
                    // below 10. With CoolDown 15 and a roll of 2 it is 17, and with
                    // qualityDifference 50 it becomes max(10, 17 - 5) = 12.
                    var cooldownOffset = ability.CoolDown + UnityEngine.Random.Range(1f, 3f);
                    var finalCooldown = 
                        qualityDifference <= 0 
                            ? 
                            cooldownOffset
                            : Mathf.Max(10, cooldownOffset - (qualityDifference / 10f));                    
                    Player2AbilityCharger.Initialize(ability, finalCooldown);
                }

                // Create Ability Game Object
                var abilityGameObject = Instantiate(ability.AbilityPrefab, Vector3.zero, Quaternion.identity, base.gameObject.transform);
                // The ability object is a child of this manager and stays inactive until
                // ApplyAbility.
                abilityRef = abilityGameObject.GetComponent<AbilityControllerBase>();
                abilityRef.Initialize(ability, this.MatchManager, controller);
                abilityRef.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns null for any index other than Player1 and Player2.
        /// </summary>
        public AbilityCharger GetAbilityCharger(PlayerIndex playerIndex)
        {
            if (playerIndex == PlayerIndex.Player1)
            {
                return Player1AbilityCharger;
            }
            else if (playerIndex == PlayerIndex.Player2)
            {
                return Player2AbilityCharger;
            }

            return null;
        }

        public void RefillShields()
        {
            // Only the left player's shield is refilled. With too few diamonds nothing is spent
            // and the diamond tab of the shop opens instead.
            if (Currency.Instance.GetCurrency(CurrencyID.Diamonds) >= SHIELD_REFILL_PRICE)
            {
                ShieldRefillButton.gameObject.SetActive(false);
                Currency.Instance.SpendCurrency(CurrencyID.Diamonds, SHIELD_REFILL_PRICE);
                PlayerShieldDataProvider1.RefillShield();
                // The burst is centred on the shield counter's child named Image, scaled to 80 and
                // removed after half a second.
                var child = PlayerShieldDataProvider1.CurrencyController.transform.Find("Image");
                var particles = Instantiate(ShieldRefillParticles, Vector3.zero, Quaternion.identity);
                particles.transform.parent = child.transform;
                var particlesFix = particles.GetComponent<RectTransform>();
                particlesFix.localPosition = new Vector3(0,0,0);
                particlesFix.anchoredPosition = new Vector3(0, 0, 0);
                particlesFix.localScale = new Vector3(80, 80, 80);
                Destroy(particles, 0.5f);
            }
            else
            {
                WindowExt.ShowShop(NewShopWindowController.Tab.Diamonds);
            }
        }

        public void InstantiateAbilities(LevelCardSetup playerPreset, LevelCardSetup opponentPreset)
        {
            // qualityDifference stays zero here, so the second player's cooldown is always the
            // base plus 1 to 3 seconds.
            var qualityDifference = 0;
            InstantiateAbility(ref _player1Ability, this.PlayerController1, qualityDifference);
            InstantiateAbility(ref _player2Ability, this.PlayerController2, qualityDifference);
        }

        public void InstantiateAbilityLeft()
        {
            // Destroying the previous object first keeps at most one ability object per side.
            if (_player1Ability != null)
            {
                Destroy(_player1Ability.gameObject);
            }

            this.InstantiateAbility(ref _player1Ability, this.PlayerController1, 0);
        }

        public void InstantiateAbilityRight()
        {
            if (_player2Ability != null)
            {
                Destroy(_player2Ability.gameObject);
            }

            this.InstantiateAbility(ref _player2Ability, this.PlayerController2, 0);
        }

        public void ResetLastTouchPlayerState()
        {
            // Afterwards, any power-up hit before the next ball touch is used up without effect.
            this.LastTouchPlayer = null;
        }

        public void TurnOffAbility()
        {
            // Deactivating stops any ability in use, so the next ApplyAbility starts it fresh.
            if(_player1Ability!=null && _player1Ability.gameObject.activeSelf)
                _player1Ability.gameObject.SetActive(false);
            
            if(_player2Ability!=null && _player2Ability.gameObject.activeSelf)
                _player2Ability.gameObject.SetActive(false);
        }
    }
}

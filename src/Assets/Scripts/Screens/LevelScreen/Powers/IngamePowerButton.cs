using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Objects.LeveledCards.Perks;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    [RequireComponent(typeof(Button))]
    public class IngamePowerButton : MonoBehaviour
    {
        // Public.

        public bool Active;
        private readonly Signal _signalOnPerkUsed = new Signal();
        public Signal SignalOnPerkUsed { get { return _signalOnPerkUsed; } }

        // Serialized.
        [FormerlySerializedAs("_powersManagerPlayer")] [SerializeField] private IngamePowersManager _ingamePowersManager;
        [SerializeField] private MatchManager _matchManager;
        [SerializeField] private Button _button;
        [SerializeField] private Image _buttonImage;
         
        // Private.
        private PerkCard _linkedPerk;
        private APowerController _linkedPowerController;

        // METHODS.

        #region Unity callbacks.
        private void OnEnable()
        {
            if (_button != null)
                _button.onClick.AddListener(OnClicked);

            if (_matchManager != null)
            {
                _matchManager.SignalOnMatchStateChanged.AddListener(OnMatchStateChanged);
                // Signals only fire on later changes, so the current state is applied now to set
                // interactivity on every enable.
                OnMatchStateChanged(_matchManager.CurrentState);
            }
        }

        /// <summary>
        /// Mirrors OnEnable so repeated enable and disable cycles never stack duplicate listeners.
        /// </summary>
        private void OnDisable()
        {
            if (_button != null)
                _button.onClick.RemoveListener(OnClicked);

            if (_matchManager != null)
                _matchManager.SignalOnMatchStateChanged.RemoveListener(OnMatchStateChanged);
        }

        private void Start()
        {
            // The button starts hidden until something else activates it.
            gameObject.SetActive(false);
        }
        #endregion

        // Public.
        public void Setup()
        {
            if (_ingamePowersManager != null)
            {
                var perk = _ingamePowersManager.GetNextAvailablePerk();
                Setup(perk);
            }
        }

        // Private.
        private void Setup(PowerControllerWithCard perk)
        {
            // No perk left: hiding also runs OnDisable, dropping the listeners, and the signal
            // tells listeners the perks are exhausted.
            if (perk == null)
            {
                LinkPerk(null, null);
                gameObject.SetActive(false);
                Active = false;
                _signalOnPerkUsed.Dispatch();
                return;
            }
            Active = true;
            LinkPerk(perk.PowerController, perk.PerkCard);
            if (_buttonImage != null)
                _buttonImage.sprite = _linkedPerk.Definition.ButtonSprite;
        }

        private void LinkPerk(APowerController powerController, PerkCard card)
        {
            _linkedPowerController = powerController;
            _linkedPerk = card;
        }

        private void OnClicked()
        {
            // The effect is applied only when consuming succeeds; with no linked perk the call is
            // skipped. Setup runs either way, relinking or hiding the button.
            if (_linkedPerk?.ConsumePerk() == true && _linkedPowerController != null)
                _linkedPowerController.Apply();
            Setup();
        }

        private void OnMatchStateChanged(MatchManager.MatchState state)
        {
            if (_button != null)
                _button.interactable = state == MatchManager.MatchState.Playing;
        }
    }
}

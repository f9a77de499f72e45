/*
 * Turns a human's input-manager axes and buttons into player controls. Action names are built from
 * prefixes plus an optional channel number, so players on different channels read separate inputs.
 * Think reads them on each update and writes all controls at once.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer {
    [CreateAssetMenu(fileName = "ManualBrain", menuName = "DorlaVia/PlayerAI/Manual Brain")]
    public class ManualBrain : BaseSoccerBrain {
        [SerializeField] private int _inputChannel = 1;

        /// <summary>
        /// Not serialized, so it is false whenever the asset is loaded. Think then builds the names
        /// itself, even if Initialize was never called.
        /// </summary>
        [NonSerialized] private bool _initialized;

        public string HorizontalAxisPrefix = "Horz";
        public string VerticalAxisPrefix = "Jump";
        public string KickHighInputPrefix = "KickHigh";
        public string KickLowInputPrefix = "KickLow";
        public string AbilityInputPrefix = "Ability";

        [NonSerialized] private string _abilityActionName;

        [NonSerialized] private string _jumpActionName;

        [NonSerialized] private string _moveActionName;
        [NonSerialized] private string _kickHighActionName;
        [NonSerialized] private string _kickLowActionName;
        public bool AddChannelSuffix = true;

        public int InputChannel {
            get { return _inputChannel; }
            // Setting the channel rebuilds the action names at once. Editing the prefixes or
            // AddChannelSuffix later has no effect until this setter or Initialize runs.
            set {
                _inputChannel = value;
                UpdateActionNames();
            }
        }

        public override void Initialize(IPlayerIntelligence playerIntelligence, object[] additionalData) {
            Initialize();
        }

        public override void Think(IPlayerIntelligence playerIntelligence, object[] additionalData) {
            if (!_initialized)
                Initialize();

            var axis = Input.GetAxisRaw(_moveActionName);
            // Only the sign of the raw axis counts, and zero means neither direction.
            var left = axis < 0;
            var right = axis > 0;

            // Jump is read as held, while kicks and ability fire only on the frame their button
            // goes down. SetAll also clears the plain kick.
            playerIntelligence.PlayerControls.SetAll(
                left,
                right,
                Input.GetButton(_jumpActionName),
                Input.GetButtonDown(_kickHighActionName),
                Input.GetButtonDown(_kickLowActionName),
                Input.GetButtonDown(_abilityActionName)
            );
        }

        private void Initialize() {
            UpdateActionNames();
            _initialized = true;
        }

        private void UpdateActionNames() {
            if (AddChannelSuffix) {
                // With channel 1 and the default prefixes this gives Horz1, Jump1, KickHigh1,
                // KickLow1 and Ability1.
                _moveActionName = $"{HorizontalAxisPrefix}{InputChannel}";
                _jumpActionName = $"{VerticalAxisPrefix}{InputChannel}";
                _kickHighActionName = $"{KickHighInputPrefix}{InputChannel}";
                _kickLowActionName = $"{KickLowInputPrefix}{InputChannel}";
                _abilityActionName = $"{AbilityInputPrefix}{InputChannel}";
            }
            else {
                _moveActionName = HorizontalAxisPrefix;
                _jumpActionName = VerticalAxisPrefix;
                _kickHighActionName = KickHighInputPrefix;
                _kickLowActionName = KickLowInputPrefix;
                _abilityActionName = AbilityInputPrefix;
            }
        }
    }
}

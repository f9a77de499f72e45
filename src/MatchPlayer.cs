/*
 * Holds one player's match data: the card setup, the avatar and scale from the card's preset
 * definition, goal multipliers and a special ability built with both teams' controllers and the
 * power-up manager. Selection changes raise OnSelected or OnDeselected only on an actual
 * transition, and stat changes can play a rising or falling sound.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Utils;
using UnityEngine;

[System.Serializable]
public class MatchPlayer
{
    public delegate void OnSelectedAction();
    public event OnSelectedAction OnSelected;

    public delegate void OnDeselectedAction();
    public event OnDeselectedAction OnDeselected;

    public delegate void OnRevivedAction();
    public event OnRevivedAction OnRevived;

    /// <summary>
    /// The playerController of this player (team).
    /// </summary>
    private PlayerController _playerController;
    private bool _isCurrentPlayer;
    private bool _listenersRegistered;

    public LevelCardSetup CardSetup { get; private set; }
    public CharacterCardID CardID
    {
        // Undefined when no card setup is present.
        get { return CardSetup != null ? CardSetup.CharacterSettings.CardID : CharacterCardID.Undefined; }
    }
    public PlayerAvatarDefinition Avatar { get; private set; }
    private Assets.Scripts.Objects.SpecialAbility.SpecialAbility _specialAbility;

    public float GoalMultiplierOutgoing = 1f;
    public float GoalMultiplierIncoming = 1f;

    private float _scale = 1;
    public float Scale { get { return _scale; } }

    public bool IsCurrentPlayer { get { return _isCurrentPlayer; } }

    public PlayerController PlayerController
    {
        get { return _playerController; }
    }

    public Assets.Scripts.Objects.SpecialAbility.SpecialAbility SpecialAbility
    {
        get { return _specialAbility; }
    }

    /// <summary>
    /// cardSetup must be non-null, since its card ID is looked up in the LeveledCardPresets
    /// singleton first. Scale is the preset's SizeMultiplier times the card's Size, e.g. 1.2 × 0.5
    /// = 0.6. The special ability receives this player and both controllers.
    /// </summary>
    public MatchPlayer(PlayerController playerController, LevelCardSetup cardSetup, PlayerController opponentTeam, PowerUpManager powerupManager)
    {
        _playerController = playerController;
        var charDef = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardSetup.CharacterSettings.CardID);
        CardSetup = cardSetup;
        Avatar = charDef.AvatarDefinition;
        _scale = charDef.SizeMultiplier * cardSetup.Size;

        _specialAbility = new Assets.Scripts.Objects.SpecialAbility.SpecialAbility(this, playerController, opponentTeam, powerupManager);
    }

    /// <summary>
    /// Events fire only on a change: OnSelected when this player becomes current, OnDeselected when
    /// another player is chosen while this one was current. Repeating the same selection does
    /// nothing.
    /// </summary>
    private void OnPlayerSelected(MatchPlayer player, MatchPlayer prevPlayer)
    {
        if (player == this && !_isCurrentPlayer)
        {
            _isCurrentPlayer = true;

            if (OnSelected != null)
            {
                OnSelected();
            }
        }
        else if (player != this && _isCurrentPlayer)
        {
            _isCurrentPlayer = false;

            if (OnDeselected != null)
            {
                OnDeselected();
            }
        }
    }

    /// <summary>
    /// Equal values play no sound.
    /// </summary>
    private void PlayStatChangeSound(float newValue, float oldValue)
    {
        if (newValue > oldValue)
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectIncreaseStat);
        }
        else if (newValue < oldValue)
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectDecreaseStat);
        }
    }
}

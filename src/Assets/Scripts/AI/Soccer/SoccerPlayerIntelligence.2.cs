using System;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards.Stats;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.EditorUtils.EditorAttributes;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;
using UnityEngine.Scripting;

namespace Assets.Scripts.AI.Soccer
{
	/// <summary>
	/// Holds one player's inputs and card stats. It delegates decisions to the active brain and
	/// merges touch buttons into the result.
	/// </summary>
	public class SoccerPlayerIntelligence : MonoBehaviour, IPlayerIntelligence, IPlayerStatsHolder
	{
		public PlayerIndex PlayerIndex;
		public PlayerController PlayerController;
		public PlayerController OpponentController;
		public MatchManager MatchManager;
		public BallController BallController;

		public Assets.Scripts.Screens.LevelScreen.LevelTouchControls LevelTouchControls;

		[SerializeField]
		private BaseSoccerBrain _activeBrain;
		[SerializeField]
		private FieldSide _fieldSide;

		[Header( "CurrentActions" )]
		public CurrentPlayerControls Controls;

		[Header( "Card Setup" )]
		[SerializeField]
		private CharacterCardID _cardID;
		[SerializeField]
		private PlayerStats _originalPlayerStats;
		public bool ThinkingEnabled = true;

		public BaseSoccerBrain ActiveBrain
		{
			get { return _activeBrain; }
			protected set { _activeBrain = value; }
		}

		public FieldSide FieldSide
		{
			get { return _fieldSide; }
			set { _fieldSide = value; }
		}

		public float FieldWidth
		{
			get { return MatchManager.FieldWidth; }
		}

		public float FieldY
		{
			get { return MatchManager.FloorY; }
		}

		public float PlayTime
		{
			get { return MatchManager.CurrentTime; }
		}

		public CharacterCardID CardID
		{
			get { return _cardID; }
			// Setting the card also replaces the whole OriginalPlayerStats object.
			private set { SetCardID(value); }
		}

		public PlayerStats OriginalPlayerStats
		{
			get { return _originalPlayerStats; }
			set { _originalPlayerStats = value; }
		}

		/// <summary>
		/// The brain's custom stats, when present, replace the card stats entirely.
		/// </summary>
		public PlayerStats PlayerStats
		{
			get { return ActiveBrain != null && ActiveBrain.CustomPlayerStats != null ? ActiveBrain.CustomPlayerStats : _originalPlayerStats; }
		}

		#region Unity callbacks

		private void OnDrawGizmos()
		{
			if ( ActiveBrain != null )
				ActiveBrain.DrawGizmos( this );
		}

		private void OnDrawGizmosSelected()
		{
			if ( ActiveBrain != null )
				ActiveBrain.DrawGizmosSelected( this );
		}

		#endregion

		#region Interface callbacks

		public IPlayerControls PlayerControls
		{
			get { return Controls; }
		}

		public IPlayerStateProvider PlayerState
		{
			get { return PlayerController; }
		}

		public IPlayerStateProvider OpponentState
		{
			get { return OpponentController; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// CardID must be set first, because it replaces OriginalPlayerStats. Stats written earlier
		/// would be lost. The brain is initialized only after the level stats are in place.
		/// </summary>
		public void Initialize( CharacterCardID cardID, int level, BaseSoccerBrain brain, params object[] additionalData )
		{
			CardID = cardID;
			var levelStats = CardUpgradeConstants.GetFootballLevelStats( cardID, level );
			OriginalPlayerStats.BaseStats.SetBaseStats( levelStats.Attack, levelStats.Jump, levelStats.Speed );
			ActiveBrain = brain;
			ActiveBrain.Initialize( this, additionalData );
		}

		/// <summary>
		/// Here the brain is initialized before the fixed 10, 0, 0 stats are written. During
		/// Initialize it sees the card's stats.
		/// </summary>
		public void InitializeTutorialStats( CharacterCardID cardID, BaseSoccerBrain brain )
		{
			CardID = cardID;
			ActiveBrain = brain;
			ActiveBrain.Initialize( this );
			OriginalPlayerStats.BaseStats.SetBaseStats( 10f, 0f, 0f );
		}

		/// <summary>
		/// The brain must not be null, since Initialize is called on it directly.
		/// </summary>
		public void SetBrain( BaseSoccerBrain brain )
		{
			ActiveBrain = brain;
			ActiveBrain.Initialize( this );
		}

		public void UpdateState( params object[] additionalData )
		{
			if ( ActiveBrain != null )
				ActiveBrain.UpdateState( this, additionalData );
		}

		/// <summary>
		/// Without a brain, or with thinking off, controls are cleared so no stale AI input
		/// remains. Touch buttons are then ORed in. A pressed button can add input but never cancel
		/// the AI's input.
		/// </summary>
		public void Think()
		{
			if ( ThinkingEnabled && ActiveBrain != null )
				ActiveBrain.Think( this );
			else
				Controls.Reset();

			if ( LevelTouchControls != null )
			{
				Controls.MoveLeft = Controls.MoveLeft || LevelTouchControls.LeftButton.IsDown;
				Controls.MoveRight = Controls.MoveRight || LevelTouchControls.RightButton.IsDown;
				Controls.Jump = Controls.Jump || LevelTouchControls.JumpButton.IsDown;
				Controls.Kick = Controls.Kick || LevelTouchControls.KickButton.IsDown;
				Controls.KickHigh = Controls.KickHigh || LevelTouchControls.KickHighButton.IsDown;
				Controls.KickLow = Controls.KickLow || LevelTouchControls.KickLowButton.IsDown;
			}
		}

		/// <summary>
		/// Writes the card stats only. This has no visible effect while the brain supplies
		/// CustomPlayerStats.
		/// </summary>
		public void SetBaseStats( float strength, float jump, float speed )
		{
			OriginalPlayerStats.BaseStats.SetBaseStats( strength, jump, speed );
		}

		#endregion

		private void SetCardID( CharacterCardID cardID )
		{
			_cardID = cardID;
			_originalPlayerStats = PlayerStats.GetWithCurrentBaseStats( _cardID );
		}

		/// <summary>
		/// Inputs read by the player each frame. They are serialized and shown read-only so they
		/// can be watched in the inspector.
		/// </summary>
		[Serializable]
		public class CurrentPlayerControls : IPlayerControls
		{
			[SerializeField, DisableInInspector]
			private bool _leftAction;
			[SerializeField, DisableInInspector]
			private bool _rightAction;
			[SerializeField, DisableInInspector]
			private bool _kickAction;
			[SerializeField, DisableInInspector]
			private bool _kickHighAction;
			[SerializeField, DisableInInspector]
			private bool _kickLowAction;
			[SerializeField, DisableInInspector]
			private bool _jumpAction;

			public bool MoveLeft
			{
				get { return _leftAction; }
				set { _leftAction = value; }
			}

			public bool MoveRight
			{
				get { return _rightAction; }
				set { _rightAction = value; }
			}

			public bool Jump
			{
				get { return _jumpAction; }
				set { _jumpAction = value; }
			}

			public bool Kick
			{
				get { return _kickAction; }
				set { _kickAction = value; }
			}

			public bool KickHigh
			{
				get { return _kickHighAction; }
				set { _kickHighAction = value; }
			}

			public bool KickLow
			{
				get { return _kickLowAction; }
				set { _kickLowAction = value; }
			}

			/// <summary>
			/// Clears both directional kicks, so a normal kick is never combined with them here.
			/// </summary>
			public void SetAllWithNormalKick( bool moveLeft, bool moveRight, bool jump, bool kick )
			{
				_leftAction = moveLeft;
				_rightAction = moveRight;
				_jumpAction = jump;
				_kickAction = kick;
				_kickHighAction = false;
				_kickLowAction = false;
			}

			/// <summary>
			/// Clears the normal kick. High and low kicks may both be set.
			/// </summary>
			public void SetAll( bool moveLeft, bool moveRight, bool jump, bool kickHigh, bool kickLow )
			{
				_leftAction = moveLeft;
				_rightAction = moveRight;
				_jumpAction = jump;
				_kickAction = false;
				_kickHighAction = kickHigh;
				_kickLowAction = kickLow;
			}

			public void Reset()
			{
				_leftAction = _rightAction = _jumpAction = _kickAction = _kickHighAction = _kickLowAction = false;
			}
		}
	}
}

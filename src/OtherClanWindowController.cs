using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.I2Utils;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using PlayFab.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows another clan, loaded by ID. It offers Join for a public clan or Request to Join for a
/// private one, only when the player qualifies.
/// </summary>
public class OtherClanWindowController : Assets.Scripts.Windows.Extensions.WindowControllerExtended 
{
	[Space(10f)]
	public DaytimeLightingChange LightingChange;

	public ClanData Clan;

	public TextMeshProUGUI TextClanName;
	public TextMeshProUGUI TextMembersCount;
	public TextMeshProUGUI TextClanTrophies;
	public BadgeShow Badge;

	public GameObject LoadingPopup;

	public Button ButtonClose;
	public Button ButtonInfo;

	public GameObject WaitingResponds;
	public Button ButtonJoin;
	public Button ButtonRequestToJoin;

	public GameObject InfoPanel;
	public GameObject Buildings;

	public GameObject ErrorNotLoadClan;
	public ErrorShow ErrorShowHelper;
	public I2TermSelector ErrorNetwork;
	public I2TermSelector ErrorYouAreInClan;
	public I2TermSelector ErrorTrophiesLimit;
	public I2TermSelector ErrorClanFull;
	public TextMeshProUGUI Timer;

	private string clanID;
	private bool IsMember;

	#region Prepare to open window 
	protected internal override void PrepareToOpenWindow(object context)
	{
		// Only a string clan ID starts a load; any other context leaves the window unchanged.
		if( context is string )
		{
			ClanPlayFab.Instance.GetClan( ( string ) context, ClanDataRetrieved );
			this.clanID = ( string ) context;

			DisplayLoadingPopup();
			DisableButtons();
		}
	}

	#region On Enable / On Disable
	private void OnEnable()
	{
		if( ButtonClose )
			ButtonClose.onClick.AddListener( OnCloseButtonClicked );
		if( ButtonInfo )
			ButtonInfo.onClick.AddListener( OnInfoButtonClicked );

		if( ButtonJoin )
			ButtonJoin.onClick.AddListener( OnJoinButtonClicked );
		if( ButtonRequestToJoin )
			ButtonRequestToJoin.onClick.AddListener( OnRequestToJoinButtonClicked );

		ClanPlayFab.Instance.OnMemberAddToClan.AddListener( AddPlayerToClanResponse );
	}
	private void OnDisable()
	{
		if( ButtonClose )
			ButtonClose.onClick.RemoveListener( OnCloseButtonClicked );
		if( ButtonInfo )
			ButtonInfo.onClick.RemoveListener( OnInfoButtonClicked );

		if( ButtonJoin )
			ButtonJoin.onClick.RemoveListener( OnJoinButtonClicked );
		if( ButtonRequestToJoin )
			ButtonRequestToJoin.onClick.RemoveListener( OnRequestToJoinButtonClicked );

		// The singleton is checked because it may already be destroyed when this disables during
		// teardown.
		if( ClanPlayFab.Instance )
			ClanPlayFab.Instance.OnMemberAddToClan.RemoveListener( AddPlayerToClanResponse );
	}
	#endregion

	#region Clan datas
	private void ClanDataRetrieved( ExecuteCloudScriptResult result )
	{
		ClanErrorResponds clanErrorResponds = ClanErrorResponds.ParseResponds( result.FunctionResult );
		// Any non-zero code counts as a failed load; the error shows and the window closes after 5
		// seconds.
		if( clanErrorResponds.Code != ClanErrorCode.OK )
		{
			if( LoadingPopup )
				LoadingPopup.SetActive( false );

			ShowError( 5 );
			return;
		}
		else
		{
			GetObjectsResponse getObjectsResponse = PlayFab.Json.JsonWrapper.DeserializeObject<GetObjectsResponse>( result.FunctionResult.ToString() );

			Clan = new ClanData();
			Clan.SetUpClanSettings( getObjectsResponse.Objects );
			// The display waits for the member list to arrive. ClanComplete removes this listener,
			// so it runs once per load.
			Clan.SignalGottenMembers.AddListener( ClanComplete );
		}
	}

	private void ClanComplete()
	{
		LightingChange.UpdateColors();

		DisplayLoadedClanData();
		CheckMembership();
		SetButtons();

		Clan.SignalGottenMembers.RemoveListener( ClanComplete );
		HideLoadingPopup();
	}

	private void DisplayLoadedClanData()
	{
		if( TextClanName )
			TextClanName.text = Clan.ClanName;

		if( Badge )
		{
			Badge.SetupFlagFromHash( Clan.FlagData );
			Badge.SetupFlag();
		}

		DisplayMembersCountText( TextMembersCount );

		if( TextClanTrophies )
			TextClanTrophies.text = Clan.ClanCrowns.ToString();
	}
	#endregion

	#region Helpers
	private void DisplayMembersCountText( TextMeshProUGUI text )
	{
		// Members can still be null here, in which case the count text is left unchanged.
		if( text && Clan.Members != null )
			text.text = Clan.Members.Count.ToString() + "/" + Clan.MaxMembers;
	}

	private void DisplayLoadingPopup()
	{
		if( LoadingPopup )
			LoadingPopup.SetActive( true );

		if( ButtonInfo )
			ButtonInfo.gameObject.SetActive( false );

		if( InfoPanel )
			InfoPanel.SetActive( false );

		if( Buildings )
			Buildings.SetActive( false );
	}

	private void HideLoadingPopup()
	{
		if( LoadingPopup )
			LoadingPopup.SetActive( false );

		if( ButtonInfo )
			ButtonInfo.gameObject.SetActive( true );

		if( InfoPanel )
			InfoPanel.SetActive( true );

		if( Buildings )
			Buildings.SetActive( true );
	}

	private void CheckMembership()
	{
		// The owner counts as a member even if absent from Members.
		if( PlayfabManager.Instance.PlayfabId == Clan.Owner )
		{
			IsMember = true;
		}
		else
		{
			foreach( string member in Clan.Members )
			{
				if( member == PlayfabManager.Instance.PlayfabId )
				{
					IsMember = true;
					return;
				}
			}

			IsMember = false;
		}
	}
	#endregion

	#region Buttons
	private void SetButtons()
	{
		DisableButtons();

		// Actions appear only for a player who is in no clan, whose own clan data exists and whose
		// crowns reach the limit. A limit of 500 with 500 crowns qualifies.
		if( !IsMember && ClanPlayFab.Instance.Clan != null && !ClanPlayFab.Instance.Clan.IsInClan && Clan.CrownLimit <= PlayfabManager.Instance.Crowns )
		{
			// A private clan shows the waiting notice instead of the request button while an
			// application to this clan ID is held.
			if( Clan.IsPrivate )
			{
				// Check if you are already waiting
				if( ClanPlayFab.Instance.Clan.Applications == null || ClanPlayFab.Instance.Clan.Applications.FindIndex( app => app.Group.Id == clanID ) == -1 )
				{
					if( ButtonRequestToJoin )
						ButtonRequestToJoin.gameObject.SetActive( true );
				}
				else
				{
					if( WaitingResponds )
						WaitingResponds.SetActive( true );
				}
			}
			else
			{
				if( ButtonJoin )
					ButtonJoin.gameObject.SetActive( true );
			}
		}
	}

	private void DisableButtons()
	{
		if( WaitingResponds )
			WaitingResponds.SetActive( false );

		if( ButtonJoin )
			ButtonJoin.gameObject.SetActive( false );

		if( ButtonRequestToJoin )
			ButtonRequestToJoin.gameObject.SetActive( false );
	}
	#endregion

	#region Buttons actions
	private void OnCloseButtonClicked()
	{
		CloseWindow();
	}

	private void OnInfoButtonClicked()
	{
		ClanContexData context = new ClanContexData();
		context.Clan = Clan;
		context.OnlyShow = true;

		WindowManager.Instance.OpenWindowOnRoot(
			WindowID.ClanInfo,
			context,
			( result ) =>
			{
				ClosedWindow( result );
			}
		);
	}

	/// <summary>
	/// Returning from the info window runs ClanComplete again to redraw data and buttons.
	/// </summary>
	private void ClosedWindow( WindowReturnData windowReturnData )
	{
		ClanComplete();
	}

	private void OnJoinButtonClicked()
	{
		ClanPlayFab.Instance.ApplyToClan( Clan.ClanID, ApplyClanRespons );
		// The button stays non-interactable until the response arrives, so a second application
		// cannot be sent meanwhile.
		ButtonJoin.interactable = false;
	}

	private void OnRequestToJoinButtonClicked()
	{
		ClanPlayFab.Instance.ApplyToClan( Clan.ClanID, ApplyClanRespons );
		ButtonRequestToJoin.interactable = false;
	}

	private void ApplyClanRespons( ExecuteCloudScriptResult respons )
	{
		// A result that is not a JsonObject skips all handling and only restores the buttons.
		JsonObject jsonResult = respons.FunctionResult as JsonObject;
		if( jsonResult != null )
		{
			ClanErrorResponds clanResult = ClanErrorResponds.ParseResponds( jsonResult );
			if( clanResult.Code == ClanErrorCode.OK )
			{
				// A true result means the player joined at once. Otherwise the response is read as
				// a pending application.
				if( ClanPlayFab.Instance.SetUpClan( respons ) )
				{
					GlobalData.ClanDefinition.clanLeaderBoard.SetDirty( true );

					// On the friends screen, the whole screen is rebuilt to show the new clan.
					// Elsewhere, this window reloads with the player's own clan.
					if( Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID == Assets.Scripts.Core.View.Screen.ScreenIDs.FRIENDS_SCREEN )
					{
						WindowManager.Instance.CloseAllWindows();
						Assets.Scripts.Core.Game.ScreenMgr.ChangeScreen( Assets.Scripts.Core.View.Screen.ScreenIDs.FRIENDS_SCREEN );
					}
					else
					{
						PrepareToOpenWindow( ClanPlayFab.Instance.Clan.ClanID );
					}

					// Returning here skips SetButtons, since the screen or window is being
					// rebuilt.
					return;
				}
				else  // Application for a clan that is private and requires approval
				{
					ApplyToGroupResponse response = PlayFab.Json.JsonWrapper.DeserializeObject<ApplyToGroupResponse>( respons.FunctionResult.ToString() );
					// The application is stored locally only for this clan, so SetButtons below
					// switches to the waiting notice.
					if( response.Group.Id == Clan.ClanID )
					{
						GroupApplication application = new GroupApplication()
						{
							Entity = response.Entity,
							Expires = response.Expires,
							Group = response.Group
						};

						if( ClanPlayFab.Instance.Clan.Applications == null )
							ClanPlayFab.Instance.Clan.Applications = new System.Collections.Generic.List<GroupApplication>();

						ClanPlayFab.Instance.Clan.Applications.Add( application );
					}
				}
			}
			else
			{
				if( !ErrorShowHelper )
				{
					return;
				}

				// Do different Stuff depending on problem
				switch( clanResult.Code )
				{
					// Codes not listed here show no message.
					case 108:
						ErrorShowHelper.ShowErrorLog(ErrorNetwork.GetTranslation());
						break;
					case 113:
						ErrorShowHelper.ShowErrorLog( ErrorTrophiesLimit.GetTranslation() );
						break;
					case ClanErrorCode.ClanFull:
						ErrorShowHelper.ShowErrorLog( ErrorClanFull.GetTranslation() );
						break;
					case ClanErrorCode.UserAlreadyInClan:
						ErrorShowHelper.ShowErrorLog( ErrorYouAreInClan.GetTranslation() );
						break;
				}
			}
		}

		if( ButtonJoin )
			ButtonJoin.interactable = true;

		if( ButtonRequestToJoin )
			ButtonRequestToJoin.interactable = true;

		SetButtons();
	}
	#endregion

	private void ShowError( int CloseTime )
	{
		if( ErrorNotLoadClan )
			ErrorNotLoadClan.SetActive( true );

		// A close time of zero or less shows the error with no countdown and leaves the window
		// open.
		if( CloseTime > 0 )
		{
			if( Timer )
				Timer.gameObject.SetActive( true );

			StartCoroutine( RunTimer( CloseTime ) );
		}
		else
		{
			if( Timer )
				Timer.gameObject.SetActive( false );
		}
	}

	private IEnumerator RunTimer( int secondsToShow )
	{
		// The countdown steps every 0.2 seconds and closes the window after about the given
		// seconds. WaitForSeconds uses scaled time, so a time scale of zero holds it.
		float time = secondsToShow;

		while( time >= 0 )
		{
			time -= 0.2f;

			if( Timer )
				Timer.text = Mathf.Round( time ).ToString();

			yield return new WaitForSeconds( 0.2f );
		}

		CloseWindow();
	}

	private void AddPlayerToClanResponse( int result )
	{
	}
	#endregion
}

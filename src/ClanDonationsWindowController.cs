/*
 * Drives the clan donations window: it lists other members' open card requests, lets the player
 * donate to them, and shows the clan's per-rarity request and donation limits. On open it reuses a
 * cached donation list when that cache is valid. Otherwise it clears the list and asks the clan
 * service for each member's donation in turn, adding an entry per open request as results arrive.
 * A donation call shows a loading popup and holds the result for at least _waitTime seconds. It
 * then applies rewards, card counts and period totals from the response and recalculates the
 * limits, while Update tracks the player's own request timer every frame.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.UI;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Utils.I2Utils;
using Assets.Scripts.Windows.Clan;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Timer.Util;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FirebaseManager = Assets.Scripts.Utils.Firebase.FirebaseManager;

public class ClanDonationsWindowController : WindowControllerExtended
{
    public Button RequestCards;
    public GameObject RequestRunnigTimer;
    public TextMeshProUGUI TimerText;
    public GameObject DonationEntryPrefab;
    public Transform ListParent;
    public GameObject LoadingPopUp;
    public Button CloseBtn;

    public ErrorShow ShowError;
    public I2TermSelector ErrorNetwork;
    public I2TermSelector ErrorClaimed;
    public I2TermSelector ErrorLimit;

    public MessageDisplay Message;

    [Header("Limits")]
    public ClanCardLimitsDisplay RequestLimits;
    public ClanCardLimitsDisplay DonationLimits;

    /// <summary>
    /// Dispatched every frame with the seconds left on the player's own open request.
    /// </summary>
    private readonly Signal<int> _onTimerChanged = new Signal<int>();
    //pirvate
    ClanData _clan;

    //cards entries
    List<ClanCardDonationEntryDisplay> _donations;
    /// <summary>
    /// AddDonation and UpdateDonation keep this index-aligned with _donations, so entry i and data
    /// i describe the same request.
    /// </summary>
    List<ClanCardDonation> _donationsData;
    /// <summary>
    /// User ID of the member whose request the pending donation targets; used when the server
    /// reports that the clan limit is reached.
    /// </summary>
    private string _donateTarget = string.Empty;
    /// <summary>
    /// Time.time when the last donation call was sent, used to hold back a fast response.
    /// </summary>
    private float _donateSentTime;
    /// <summary>
    /// Minimum seconds the loading popup stays up for a donation.
    /// </summary>
    private float _waitTime = 1.5f;

    public Signal<int> OnTimerChanged => _onTimerChanged;

    protected internal override void PrepareToOpenWindow(object context)
    {
        if (_donations == null)
        {
            _donations = new List<ClanCardDonationEntryDisplay>();
        }
        _donationsData = new List<ClanCardDonation>();

        // Nothing is built unless the player is logged in and in a clan; _clan is assigned only
        // here.
        if (PlayfabManager.Instance.Player != null && ClanPlayFab.Instance.Clan != null && ClanPlayFab.Instance.Clan.IsInClan)
        {

            _clan = ClanPlayFab.Instance.Clan;

            //Update Limits
            UpdateLimits();

            if (GlobalData.ClanDefinition.donationsCached.IsValid())
            {
                List<ClanCardDonation> _TempDonationsData = GlobalData.ClanDefinition.donationsCached.Donations;

                // The cache may hold fewer requests than there are entries from an earlier
                // opening, so the surplus entries are destroyed and dropped from the list.
                if (_donations.Count > _TempDonationsData.Count)
                {
                    for (int i = _TempDonationsData.Count; i < _donations.Count; i++)
                    {
                        Destroy(_donations[i].gameObject);
                    }
                    _donations.RemoveRange(_TempDonationsData.Count, _donations.Count - _TempDonationsData.Count);
                }


                _donations.RemoveAll(x => x == null);

                for (int i = 0; i < _TempDonationsData.Count; i++)
                {
                    PlayerProfileModel userinfo = null;
                   
                    if (_TempDonationsData[i] != null)
                    {
                        if (_clan.MembersInfo != null)
                        {
                            // The requester's profile is looked up by user ID and passed to the
                            // entry; a member not yet in MembersInfo gives null.
                            var t = _clan.MembersInfo.FindIndex(x => x.PlayerId == _TempDonationsData[i].UserID);
                            userinfo = t != -1 ? _clan.MembersInfo[t] : null;
                        }

                        // Existing entries are refilled in place, and only missing slots are
                        // created.
                        if (_donations.Count > i)
                        {
                            _donations[i].SetData(_TempDonationsData[i], userinfo, this);
                            _donationsData.Add(_TempDonationsData[i]);
                        }
                        else
                        {
                            AddDonation(_TempDonationsData[i], userinfo);
                        }
                    }
                }
                GlobalData.ClanDefinition.donationsCached.Donations = _donationsData;
            }
            else
            {
                //clean old and catched.
                for (int i = 0; i < _donations.Count; i++)
                {
                    Destroy(_donations[i].gameObject);
                }
                _donations.Clear();

                StartCoroutine(LoadDonations());
                // The cache is given the new _donationsData list, which is still empty here and is
                // filled by AddDonation as responses come in.
                GlobalData.ClanDefinition.donationsCached.SetCatchData(_donationsData);
                if (LoadingPopUp)
                    LoadingPopUp.SetActive(true);
            }
        }
    }

    protected internal override void ShowWindow()
    {
        base.ShowWindow();
        if (RequestCards)
            RequestCards.onClick.AddListener(OnRequestClicked);
        if (CloseBtn)
            CloseBtn.onClick.AddListener(CloseWindow);
    }

    protected internal override void HideWindow()
    {
        base.HideWindow();
        if (RequestCards)
            RequestCards.onClick.RemoveListener(OnRequestClicked);
        if (CloseBtn)
            CloseBtn.onClick.RemoveListener(CloseWindow);
    }

    void OnRequestClicked()
    {
        // This window closes before the request window opens on the root.
        CloseWindow();
        WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanCardsRequest);
    }

    void OpenWindow()
    {
        WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanCardsRequest);
    }

    void Update()
    {
        // The timer shows only while the player's own request is open: not yet filled and not
        // expired. For example, Expire 1000 and a current timestamp of 940 leave 60 seconds, which
        // is dispatched and shown as text.
        if(_clan.LocalDonation != null && _clan.LocalDonation.Donated < _clan.LocalDonation.Requested && _clan.LocalDonation.Expire > TimerUtils.GetTimeStampUTCForNow())
        {
            if (RequestRunnigTimer && !RequestRunnigTimer.activeSelf)
            {
                RequestRunnigTimer.SetActive(true);
            }
            if (TimerText)
            {
                int time = _clan.LocalDonation.Expire - TimerUtils.GetTimeStampUTCForNow();
                OnTimerChanged.Dispatch(time);
                TimerText.text = DateTimeHelper.TimeToStringHighest2(Convert.ToDouble(time));
            }
        }
        else
        {
            if (RequestRunnigTimer && RequestRunnigTimer.activeSelf)
            {
                RequestRunnigTimer.SetActive(false);
            }
            // Once the request is filled or expired, its last state is applied to the list a
            // single time, then cleared so later frames skip this.
            if (_clan.LocalDonation != null)
            {
                UpdateDonation(_clan.LocalDonation);
                _clan.LocalDonation = null;
            }
        }
    }


    void UpdateLimits()
    {
        var _tempDefinition = GlobalData.ClanDefinition;
        var _tempClan = ClanPlayFab.Instance.Clan;

        // Without clan data, the limits for level 0 are shown.
        int clanLevel = 0;
        if (_tempClan != null)
        {
            clanLevel = _tempClan.ClanLevel;
        }
        if(RequestLimits != null)
        {
            var tempRequestLimits = _tempDefinition.GetRequestLimitsByClanLevel(clanLevel);
            RequestLimits.Initialize(tempRequestLimits);
        }

        if (DonationLimits != null)
        {
            var limit = _tempDefinition.GetDonationLimitByClanLevel(clanLevel);
            var tempConvertors = _tempDefinition.ConvertUnit;
            var inRarity = new int[tempConvertors.Length];
            for (int i = 0; i < tempConvertors.Length; i++)
            {
                // Donation limits are the remaining period allowance in each rarity's units. Limit
                // 100, Donated 40 and ConvertUnit {1, 10, 50} give {60, 6, 1}. Integer division
                // rounds down, and values below 1 are hidden by the display.
                inRarity[i] = (limit - _tempDefinition.Donated) / tempConvertors[i];
            }

            DonationLimits.Initialize(inRarity);
        }

        if (Message)
            Message.SetUpMessage(GlobalData.ClanDefinition.DonationMessage);
    }

    IEnumerator LoadDonations()
    {
        var Members = _clan.Members;
        // Loading starts only after a 4 second real-time wait; members are then queried 0.2
        // seconds apart, and each reply arrives in LoadedObjects.
        yield return new WaitForSecondsRealtime(4);

        for (int i = 0; i < Members.Count; i++)
        {
            bool LoadInfo = true;
            if (_clan.MembersInfo != null)
            {
                var t = _clan.MembersInfo.FindIndex(x => x.PlayerId == Members[i]);
                // The profile is requested only for members not yet in MembersInfo.
                LoadInfo = t ==  -1;
            }
            ClanPlayFab.Instance.GetMemberDonationAndInfo(Members[i], _clan.GetTitleEntityKey(Members[i]), LoadInfo, LoadedObjects);
            yield return new WaitForSecondsRealtime(0.2f);
        }
    }

    void AddDonation(ClanCardDonation donation, PlayerProfileModel profile)
    {
        // Filled requests are never listed.
        if (donation.Requested <= donation.Donated)
            return;

        var go = Instantiate(DonationEntryPrefab, ListParent);
        var DonationDisplay = go.GetComponent<ClanCardDonationEntryDisplay>();
        if (DonationDisplay)
        {
            // Falls back to MembersInfo when the caller had no profile, as with a response that
            // carried none.
            if(profile == null && _clan.MembersInfo != null)
            {
                var t = _clan.MembersInfo.FindIndex(x => x.PlayerId == donation.UserID);
                profile = t != -1 ? _clan.MembersInfo[t] : null;
            }

            DonationDisplay.SetData(donation, profile, this);

            _donations.Add(DonationDisplay);
            _donationsData.Add(donation);
        }
        else
        {
            Destroy(go);
        }
    }

    void UpdateDonation(ClanCardDonation donation)
    {
        // Requests are matched by requester, so the first entry for that user is the one changed.
        int index = _donations.FindIndex(x => x.Data.UserID == donation.UserID);

        if(index != -1)
        {
            // A request that is still open is updated in both lists at the same index; a filled
            // one is removed from both.
            if (donation.Donated < donation.Requested)
            {
                _donations[index].UpdateDonation(donation);
                _donationsData[index] = donation;
            }
            else
            {
                Destroy(_donations[index].gameObject);
                _donations.RemoveAt(index);
                _donationsData.RemoveAt(index);
            }
        }
    }

    void LoadedObjects(ExecuteCloudScriptResult obj)
    {
        // The popup is hidden on the first response, even while more member requests may still be
        // pending.
        if(LoadingPopUp)
            LoadingPopUp.SetActive(false);

        if (obj.FunctionResult is JsonObject)
        {

            JsonObject response = (JsonObject)obj.FunctionResult;

            if (response.ContainsKey("Donation")) {

                PlayerProfileModel profileModel = null;

                // A received profile replaces any stored one for that player or is added; the list
                // is created on first use.
                if (response.ContainsKey("PlayerProfile") && response["PlayerProfile"] != null)
                {
                    profileModel = JsonWrapper.DeserializeObject<PlayerProfileModel>(response["PlayerProfile"].ToString());
                    if(profileModel != null)
                    {
                        if (_clan.MembersInfo == null)
                        {
                            _clan.MembersInfo = new List<PlayerProfileModel>();
                            _clan.MembersInfo.Add(profileModel);
                        }
                        else
                        {
                            int foundIndex = _clan.MembersInfo.FindIndex((x) =>
                            {
                               return x.PlayerId == profileModel.PlayerId;
                            });
                            if(foundIndex == -1)
                            {
                                _clan.MembersInfo.Add(profileModel);
                            }
                            else
                            {
                                _clan.MembersInfo[foundIndex] = profileModel;
                            }
                        }
                    }
                }

                // The answer holds donations keyed by clan ID, and only the current clan's entry
                // is used.
                var JsonDonations = response["Donation"] as JsonObject;
                if (JsonDonations.ContainsKey(_clan.ClanID))
                {
                    var donation = JsonWrapper.DeserializeObject<ClanCardDonation>(JsonDonations[_clan.ClanID].ToString());
                    AddDonation(donation, profileModel);
                }
            }
        }
    }

    void RemoveEntryByUserID(string ID)
    {
        var EntryToRemove = _donations.FindIndex(x => x.Data.UserID == ID);
        if (EntryToRemove != -1)
        {
            Destroy(_donations[EntryToRemove].gameObject);
            _donations.RemoveAt(EntryToRemove);
            _donationsData.RemoveAt(EntryToRemove);
        }
    }

    internal void Donate(string userID, int count)
    {
        EntityKey EntityKey = _clan.GetTitleEntityKey(userID);
        string clanID = _clan.ClanID;
        int cardCount = count;

        // Remembered so DonateResult can remove that request's entry when the clan limit is
        // reached.
        _donateTarget = userID;

        _donateSentTime = Time.time;
        ClanPlayFab.Instance.ClanDonateCard(clanID, EntityKey, cardCount, DonateCallBack);
        if (LoadingPopUp)
            LoadingPopUp.SetActive(true);
    }

    private void DonateCallBack(ExecuteCloudScriptResult obj)
    {
        // A fast answer is held back so the popup shows for at least _waitTime seconds: an answer
        // after 0.4 seconds waits another 1.1 before it is applied.
        float delay = Time.time - _donateSentTime;
        if(delay >= _waitTime)
        {
            DonateResult(obj);
        }
        else
        {
            StartCoroutine(DelayDonateResult(obj, _waitTime - delay));
        }
    }

    IEnumerator DelayDonateResult(ExecuteCloudScriptResult result, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        DonateResult(result);
    }

    private void DonateResult(ExecuteCloudScriptResult obj)
    {
        if(LoadingPopUp)
            LoadingPopUp.SetActive(false);

        if (obj.FunctionResult is JsonObject)
        {
            JsonObject AnswerJson = (JsonObject)obj.FunctionResult;
            // Responses without an error code change nothing here except the target reset and the
            // limits refresh below.
            if (AnswerJson.ContainsKey("errorcode"))
            {
                ClanErrorResponds Answer = ClanErrorResponds.ParseResponds(AnswerJson["errorcode"]);
                ClanCardDonation newDonation = null;
                CurrencyAmount reward = null;

                if (AnswerJson.ContainsKey("donate") && AnswerJson["donate"] != null)
                {
                    newDonation = JsonWrapper.DeserializeObject<ClanCardDonation>(AnswerJson["donate"].ToString());
                }
                if (AnswerJson.ContainsKey("reward") && AnswerJson["reward"] is JsonObject)
                {
                    reward = Currency.ParseCurrencyAmount((JsonObject)AnswerJson["reward"]);
                    // A zero reward is dropped so nothing is added to currency.
                    if(reward.Value == 0)
                        reward = null;
                }

                switch (Answer.Code)
                {
                    case ClanErrorCode.OK:
                        if(reward != null)
                            Currency.Instance.AddCurrencyLocal(reward);

                        if (newDonation != null)
                        {
                            if (AnswerJson.ContainsKey("data") && AnswerJson["data"] != null && AnswerJson["data"] is JsonObject)
                            {
                                JsonObject data = (JsonObject)AnswerJson["data"];
                                if(data.ContainsKey("NumDonated"))
                                {
                                    int numDonated = Convert.ToInt32(data["NumDonated"]);
                                    // The donated cards are taken from the player's own collection
                                    // by adding a negative count.
                                    CharacterCard.AddCards(CardIDUtils.ToEnum(newDonation.CardID), -1 * numDonated, true);
                                }

                                if (data.ContainsKey("NewPeriodDonated"))
                                {
                                    // The new period total feeds the UpdateLimits call at the end
                                    // of this method.
                                    GlobalData.ClanDefinition.Donated = Convert.ToInt32(data["NewPeriodDonated"]);
                                }
                            }

                            UpdateDonation(newDonation);
                        }
                        FirebaseManager.LogClanCardDonated();
                            break;
                    case ClanErrorCode.DonationsLimitReached:
                        if (ShowError)
                            ShowError.ShowErrorLog(ErrorLimit.GetTranslation());
                        
                        // The clan limit was hit, so the target's request entry is removed from
                        // the list.
                        RemoveEntryByUserID(_donateTarget);
                        break;
                    case ClanErrorCode.PlayerDonationLimitReached:
                        if (ShowError)
                            ShowError.ShowErrorLog(ErrorLimit.GetTranslation());

                        if (AnswerJson.ContainsKey("data") && AnswerJson["data"] != null && AnswerJson["data"] is JsonObject)
                        {
                            JsonObject data = (JsonObject)AnswerJson["data"];
                            if (data.ContainsKey("NewPeriodDonated"))
                            {
                                GlobalData.ClanDefinition.Donated = Convert.ToInt32(data["NewPeriodDonated"]);
                            }
                        }
                        break;
                    case ClanErrorCode.CardNotInCollection:
                    case ClanErrorCode.PlayerAlredeyDonated:
                    // For these codes a network error is shown and player data is resynced.
                    case ClanErrorCode.NewPeriod:
                    case ClanErrorCode.NewDay:
                        if (ShowError)
                            ShowError.ShowErrorLog(ErrorNetwork.GetTranslation());

                        PlayfabManager.Instance.ResyncData();
                        break;
                    default:
                        break;
                }
            }
        }

        // Runs for every response, so the shown limits use the latest Donated value.
        _donateTarget = string.Empty;
        UpdateLimits();
    }
}

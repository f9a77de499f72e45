/*
 * Fills one lobby panel for either the local player or an opponent. Both paths load a flag sprite
 * from Resources by country code, pass avatar, name, power and a crowns value to Setup, and then
 * show or hide the clan block. The local player's values come from the match card setup, the
 * PlayFab manager and the clan service.
 */
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Playfab;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Playfab.Data;
using TMPro;

public class PlayerLobbyDisplay : MonoBehaviour {
    public PlayerAvatarController Avatar;
    public TextMeshProUGUI PlayerName;
    public TextMeshProUGUI Power;
    public TextMeshProUGUI Crowns;
    public Image Flag;
    public TextMeshProUGUI ClanName;
    public BadgeShow ClanBadge;

    public void SetupPlayer() {
        CharacterSettingsWithLvls charAvatar = MultiplayerData.GetPlayerCardSetupForMatch().CharacterSettings;

        // Resources.Load returns null when no sprite matches the country, and Setup then keeps the
        // current flag.
        Sprite playerFlag = Resources.Load<Sprite>("Flags/Flag_" + Singleton<PlayfabManager>.Instance.PlayerCountry);
        Setup(charAvatar, Singleton<PlayfabManager>.Instance.PlayerName, charAvatar.GetPower(), Singleton<PlayfabManager>.Instance.Crowns, playerFlag);

        Assets.Scripts.Data.Multiplayer.ClanData clan = ClanPlayFab.Instance.Clan;
        // An empty ClanID means no clan, so the clan name and badge are cleared.
        if (clan.ClanID != string.Empty) {
            SetupClan(clan.ClanName, clan.FlagData);
        } else {
            HideClan();
        }
    }

    public void SetupOpponent(OpponentData opponent) {
        Sprite opponentFlag = Resources.Load<Sprite>("Flags/Flag_" + opponent.Country);
        // The opponent's MPPoints fill the crowns field.
        Setup(opponent.Character, opponent.Name, opponent.Character.GetPower(), opponent.MPPoints, opponentFlag);
        if (opponent.ClanID != string.Empty) {
            SetupClan(opponent.ClanName, opponent.ClanBadgeHash);
        } else {
            HideClan();
        }
    }

    private void Setup(CharacterSettingsWithLvls avatar, string name, int power, int crowns, Sprite flag) {
        this.Avatar.SetPlayer(avatar);
        this.PlayerName.text = name;
        this.Power.text = power.ToString();
        this.Crowns.text = crowns.ToString();
        if (flag) {
            Flag.sprite = flag;
        }
    }

    /// <summary>
    /// Shows the badge and builds its flag from the integer hash.
    /// </summary>
    private void SetupClan(string clanName, int clanHash) {
        ClanName.text = clanName;
        ClanBadge.ShowBadge(true);
        ClanBadge.SetupFlagFromHash(clanHash);
    }

    private void HideClan() {
        ClanName.text = string.Empty;
        ClanBadge.ShowBadge(false);
    }
}

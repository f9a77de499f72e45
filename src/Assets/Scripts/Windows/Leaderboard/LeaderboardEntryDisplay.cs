/*
 * Fills one ranking row either from a PlayFab leaderboard entry or from plain values, and opens
 * that player's profile window when the row's button is clicked. The entry overload takes the
 * name, country code and tags from the entry and its profile, then passes everything to the value
 * overload. The value overload writes the texts, flag, colours, rank-change indicator and winner
 * badges. Player id, name and country are stored in fields so the click handler can pass them to
 * the profile window. That handler is added in OnEnable and removed in OnDisable.
 */
namespace Assets.Scripts.Windows.Leaderboard {

    using System.Collections.Generic;
    using DorlaVia.Utils;
    using DorlaVia.View.Window;
    using PlayFab.ClientModels;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Assets.Scripts.UI;

    public class LeaderboardEntryDisplay : MonoBehaviour {

        public Image PositionBg;
        public TextMeshProUGUI PositionNumber;
        public TextMeshProUGUI NameText;
        public Image Background;
        public TextMeshProUGUI CrownsNumber;
        public Image CrownsImage;
        public Image Country;
        public TextMeshProUGUI CountryText;
        public Button ClickButton;
        public ValueDisplay UpdateUp;
        public ValueDisplay UpdateDown;
        public GameObject CrownsDaily;
        public GameObject CrownsWeekly;
        public GameObject CrownsMonthly;

        private string _playerName;
        private string _playfabID;
        private string _playerCountry;

        /// <summary>
        /// Returns at once for a null entry and leaves the row as it was.
        /// </summary>
        public void Initialize(PlayerLeaderboardEntry entry, Color? backgroundColor = null, Sprite positionBg = null,
            int overridePosition = 0) {
            if (entry == null) {
                return;
            }
            var country = string.Empty;
            string playerName;
            // An entry without a profile has no location or tags, so the display name stands in
            // for both name and country. The rank-change indicators are hidden and the click
            // listener is removed, so this row cannot open a profile.
            if (entry.Profile == null) {
                if (UpdateUp) {
                    UpdateUp.gameObject.SetActive(false);
                }
                if (UpdateDown) {
                    UpdateDown.gameObject.SetActive(false);
                }
                ClickButton.onClick.RemoveListener(OnClicked);
                country = entry.DisplayName;
                playerName = entry.DisplayName;
            }
            else {
                // The first location's country code, as its enum name, becomes the country string
                // that builds the flag resource path below.
                if (entry.Profile.Locations != null && entry.Profile.Locations.Count > 0
                    && entry.Profile.Locations[0].CountryCode.HasValue) {
                    country = entry.Profile.Locations[0].CountryCode.Value.ToString();
                }
                playerName = entry.DisplayName;
                if (ClickButton != null) {
                    ClickButton.onClick.RemoveListener(OnClicked);
                    if (isActiveAndEnabled) {
                        ClickButton.onClick.AddListener(OnClicked);
                    }
                }
            }

            List<TagModel> playerTags = null;
            if (entry.Profile != null) {
                playerTags = entry.Profile.Tags;
            }
            // PlayFab positions start at zero, so the top entry at position 0 is shown as place 1.
            Initialize(entry.Position + 1, playerName,
                entry.StatValue, entry.PlayFabId, country,
                backgroundColor, positionBg, overridePosition, playerTags);
        }


        /// <summary>
        /// Position 0 or below shows "---", and a stat value of exactly -1 also shows "---". For
        /// example, (0, name, -1) shows "---" in both fields.
        /// </summary>
        public void Initialize(int position, string playerName, int statValue, string playfabID, string country, Color? backgroundColor = null, Sprite positionBg = null,
                               int overridePosition = 0, List<TagModel> PlayerTags = null) {

            PositionNumber.text = position > 0 ? position.ToString() : "---";
            NameText.text = playerName;
            CrownsNumber.text = statValue == -1 ? "---" : statValue.ToString();

            if(Country != null) {
                // Looks for a sprite at "Flags/Flag_" plus the country string. If none exists, the
                // country string is written to CountryText and the flag image keeps its previous
                // sprite.
                var countrySprite = Resources.Load<Sprite>("Flags/Flag_" + country);
                if (countrySprite != null) {
                    Country.sprite = countrySprite;
                }
                else {
                    CountryText.text = country;
                }
            }

            // These three fields are what OnClicked sends to the profile window.
            _playfabID = playfabID;
            _playerName = playerName;
            _playerCountry = country;

            // A null colour leaves the current background colour unchanged.
            if (backgroundColor != null) {
                Background.color = backgroundColor.Value;
            }

            // With no sprite given, the position background is hidden rather than left showing an
            // old sprite.
            if (PositionBg) {
                if (positionBg != null) {
                    PositionBg.gameObject.SetActive(true);
                    PositionBg.sprite = positionBg;
                }
                else {
                    PositionBg.gameObject.SetActive(false);
                }
            }

            // Both indicators are hidden first, so at most one is shown afterwards.
            if(UpdateUp != null) {
                UpdateUp.gameObject.SetActive(false);
            }

            if(UpdateDown != null) {
                UpdateDown.gameObject.SetActive(false);
            }

            // The sign picks the indicator. A positive value such as 2 shows UpdateDown with 2. A
            // negative value such as -3 shows UpdateUp with 3. Zero shows neither.
            if (overridePosition != 0) {
                if (overridePosition > 0) {
                    if (UpdateDown != null) {
                        UpdateDown.UpdateAmountText(overridePosition);
                        UpdateDown.gameObject.SetActive(true);
                    }
                }
                else if (UpdateUp != null) {
                    UpdateUp.UpdateAmountText(Mathf.Abs(overridePosition));
                    UpdateUp.gameObject.SetActive(true);
                }
            }

            if (PlayerTags != null && PlayerTags.Count > 0) {
                foreach (var tag in PlayerTags) {
                    // Only the last dot-separated segment of each tag is compared, so
                    // "x.TournamentWinnerDaily" turns on the daily badge. This method only
                    // switches badges on.
                    var list = tag.TagValue.Split('.');
                    var value = list[list.Length - 1];

                    if (value == "TournamentWinnerDaily" && CrownsDaily != null) {
                        CrownsDaily.SetActive(true);
                    }
                    else if (value == "TournamentWinnerWeekly" && CrownsWeekly != null) {
                        CrownsWeekly.SetActive(true);
                    }
                    else if (value == "TournamentWinnerMonthly" && CrownsMonthly != null) {
                        CrownsMonthly.SetActive(true);
                    }
                }
            }
        }

        private void OnEnable() {
            if (ClickButton != null) {
                ClickButton.onClick.AddListener(OnClicked);
            }
        }

        private void OnDisable() {
            if (ClickButton != null) {
                ClickButton.onClick.RemoveListener(OnClicked);
            }
        }

        /// <summary>
        /// Opens the profile on the root with the keys "ID", "Name" and "Country", taken from the
        /// values stored by the last Initialize.
        /// </summary>
        private void OnClicked() {
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.PlayerProfile, new Dictionary<string, string> {
                    {"ID", _playfabID},
                    {"Name", _playerName},
                    {"Country", _playerCountry}
            });
        }

        /// <summary>
        /// Does nothing if the image or the icon is missing; otherwise it shows CrownsImage with
        /// the given icon.
        /// </summary>
        public void SetIcon(Sprite icon) {
            if (CrownsImage == null || icon == null) return;

            CrownsImage.gameObject.SetActive(icon != null);
            CrownsImage.sprite = icon;
        }
    }
}

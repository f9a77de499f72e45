/*
 * Drives one ability slot on a card, with icon, countdown text, a cooldown bar styled by rarity, a
 * ready marker and a skip-use marker. SetCooldown is the main entry point: it stores the remaining
 * time, writes the number, updates the bar, then toggles the button and ready state. The bar
 * caches the last segment count and rarity, so sprites and colors are only reassigned when these
 * change. Unassigned parts are checked for before use.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class CardAbilityInfoDisplay : MonoBehaviour
    {
        public Button Button;
        public Image Icon;
        public TextMeshProUGUI Text;
        public Image Fill;
        public Image Frame;
        public Image Separator;
        public GameObject SkipUse;
        public GameObject Ready;

        /// <summary>
        /// Starts nonzero, so SetReady changes SkipUse only after SetCooldown has reported zero
        /// time.
        /// </summary>
        private int _cooldown = 5;
        private bool _ready;
        /// <summary>
        /// Rarity the frame and separator are currently styled for, compared on each call to skip
        /// restyling.
        /// </summary>
        private RarityTag _setForRarity;
        /// <summary>
        /// -1 means no separator chosen yet, so the first call with a real segment count picks one.
        /// </summary>
        private int _setSeparatorForNum = -1;

        /// <summary>
        /// A null sprite hides the whole slot, and the sprite is reassigned only when it differs.
        /// </summary>
        public void SetImage(Sprite image)
        {
            if (image == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
            if (Icon && Icon.sprite != image)
            {
                Icon.sprite = image;
            }
        }

        public void SetText(string text)
        {
            if (Text)
            {
                Text.text = text;
            }
        }

        /// <summary>
        /// A time of 3 shows "3", while zero or a negative time hides the text.
        /// </summary>
        public void SetText(int time)
        {
            if (!Text)
            {
                return;
            }
            if (time > 0)
            {
                SetText(time.ToString());
                Text.gameObject.SetActive(true);
            }
            else
            {
                Text.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// SkipUse changes only when the cooldown is zero: ready hides it and not ready shows it.
        /// During a cooldown it keeps its last state.
        /// </summary>
        public void SetReady(bool ready)
        {
            _ready = ready;
            if (!SkipUse)
            {
                return;
            }
            if (_ready && _cooldown == 0)
            {
                SkipUse.SetActive(false);
            }
            else if (_cooldown == 0)
            {
                SkipUse.SetActive(true);
            }
        }

        /// <summary>
        /// The cooldown is stored first because SetReady and the Ready marker read it.
        /// </summary>
        public void SetCooldown(int time, int max, RarityTag rarity)
        {
            _cooldown = time;
            SetText(time);
            SetFillBar(time, max, rarity);
            // During a cooldown the button is disabled, and SetReady(false) leaves SkipUse alone
            // since the cooldown is nonzero.
            if (time > 0)
            {
                if (Button)
                {
                    Button.interactable = false;
                }
                SetReady(false);
            }
            else
            {
                if (Button)
                {
                    Button.interactable = true;
                }
                SetReady(true);
            }

            if (Ready)
            {
                Ready.SetActive(_cooldown <= 0);
            }
        }

        private void SetFillBar(int time, int max, RarityTag rarity)
        {
            var fillValid = Fill != null
                            && Frame != null
                            && Separator != null;
            // Without all three bar parts, the bar is hidden and reset to the common look. The
            // caches are set to match, so a later valid Common call keeps that styling.
            if (!fillValid)
            {
                if (Fill)
                {
                    Fill.gameObject.SetActive(false);
                }
                if (Frame)
                {
                    Frame.gameObject.SetActive(false);
                    if (_setForRarity != RarityTag.Common)
                    {
                        Frame.sprite = Singleton<LeveledCardPresets>.Instance.CoolDownBarForCommonCard;
                    }
                }
                if (Separator)
                {
                    Separator.gameObject.SetActive(false);
                    if (_setForRarity != RarityTag.Common)
                    {
                        Separator.color = Singleton<LeveledCardPresets>.Instance.ColorForCommonCard;
                    }
                }
                _setForRarity = RarityTag.Common;
                _setSeparatorForNum = -1;
                return;
            }
            else
            {
                Frame.gameObject.SetActive(true);
                Fill.gameObject.SetActive(true);
            }

            // Separator sprites exist for 2 to 5 segments, and a count of 1 or less hides the
            // separator. Any larger count logs an error, and since the count is cached the
            // separator is left unchanged until the count changes.
            if (max != _setSeparatorForNum)
            {
                _setSeparatorForNum = max;
                if (max <= 1)
                {
                    Separator.gameObject.SetActive(false);
                }
                else
                {
                    Sprite separator = null;
                    switch (max)
                    {
                        case 2:
                            separator = Singleton<LeveledCardPresets>.Instance.Separator2;
                            break;
                        case 3:
                            separator = Singleton<LeveledCardPresets>.Instance.Separator3;
                            break;
                        case 4:
                            separator = Singleton<LeveledCardPresets>.Instance.Separator4;
                            break;
                        case 5:
                            separator = Singleton<LeveledCardPresets>.Instance.Separator5;
                            break;
                        default:
                            Debug.LogError("Set separator for " + max);
                            break;
                    }
                    if (separator != null)
                    {
                        Separator.gameObject.SetActive(true);
                        Separator.sprite = separator;
                    }
                }
            }

            // Each rarity tints the separator with its background color and uses its own frame
            // sprite.
            if (_setForRarity != rarity)
            {
                Sprite cooldownBar = null;
                var color = Singleton<LeveledCardPresets>.Instance.GetBackgroundColor(rarity);
                cooldownBar = Singleton<LeveledCardPresets>.Instance.GetCooldownBar(rarity);
                _setForRarity = rarity;
                Separator.color = color;
                Frame.sprite = cooldownBar;
            }

            if (max > 0)
            {
                // Maps elapsed time into the 0.1 to 0.9 range. With max 4 and time 1 the result is
                // 0.8 × 3/4 + 0.1 = 0.7; time equal to max gives 0.1 and time 0 gives 0.9.
                Fill.fillAmount = 0.8f * ((float)(max - time) / (float)max) + 0.1f;
            }
            else
            {
                Fill.fillAmount = 0f;
            }
        }

        /// <summary>
        /// Display-only mode enables the button and hides the countdown and skip marker, leaving
        /// the bar and ready marker as they are.
        /// </summary>
        internal void ShowOnly()
        {
            if (Button)
            {
                Button.interactable = true;
            }
            if (Text)
            {
                Text.gameObject.SetActive(false);
            }
            if (SkipUse)
            {
                SkipUse.gameObject.SetActive(false);
            }
        }
    }
}

/*
 * Shows one ability button: its icon, a countdown number, a fill bar with a rarity-colored frame
 * and segment separators, and the ready and skip markers. SetCooldown is the main entry. It stores
 * the remaining time, which SetReady then reads, so SetReady changes the skip marker only after a
 * cooldown of zero has been set. Rarity and separator count are cached, so sprites are swapped
 * only when they change. ShowOnly turns the button into a plain clickable icon with no countdown
 * or skip marker.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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
        
        private bool _ready;
        private RarityTag _setForRarity;
        /// <summary>
        /// Starts at 5, a nonzero value, so SetReady leaves SkipUse alone until SetCooldown has run
        /// with a zero time.
        /// </summary>
        private int _cooldown = 5;
        /// <summary>
        /// -1 forces the first SetFillBar call to pick a separator.
        /// </summary>
        private int _setSeparatorForNum = -1;

        /// <summary>
        /// A null sprite hides the whole button, and the icon is reassigned only when it differs.
        /// </summary>
        public void SetImage(Sprite image)
        {
            if(null == image)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
            if(Icon && Icon.sprite != image)
                Icon.sprite = image;
        }
        
        public void SetText(string text)
        {
            if(Text)
            {
                Text.text = text;
            }
        }
        
        /// <summary>
        /// A zero or negative time hides the number instead of showing 0.
        /// </summary>
        public void SetText(int time)
        {
            if(!Text)
                return;
            if(time > 0)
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
        /// Acts only once the cooldown is zero: ready hides SkipUse and not ready shows it. During
        /// a cooldown the marker keeps its state.
        /// </summary>
        public void SetReady(bool ready)
        {
            _ready = ready;
            if(!SkipUse)
                return;
            if(_ready && _cooldown == 0)
            {
                SkipUse.SetActive(false);
            }
            else if(_cooldown == 0)
            {
                SkipUse.SetActive(true);
            }
        }

        /// <summary>
        /// A time above zero disables the button and marks it not ready. Zero or less enables it
        /// and marks it ready, and the Ready marker follows the same rule.
        /// </summary>
        public void SetCooldown(int time, int max, RarityTag rarity)
        {
            _cooldown = time;
            SetText(time);
            SetFillBar(time, max, rarity);
            if(time > 0)
            {
                if(Button)
                {
                    Button.interactable = false;
                }
                SetReady(false);
            }
            else
            {
                if(Button)
                {
                    Button.interactable = true;
                }
                SetReady(true);
            }

            if(Ready)
            {
                Ready.SetActive(_cooldown <= 0);
            }
        }
        
        private void SetFillBar(int time, int max, RarityTag rarity)
        {
            // Without all three images the bar is hidden and the cache is reset to Common. The
            // frame and separator are returned to the Common look only if they were last set for
            // another rarity.
            bool setBar = Fill && Frame && Separator;
            if(!setBar)
            {
                if(Fill)
                {
                    Fill.gameObject.SetActive(false);
                }

                if(Frame)
                {
                    Frame.gameObject.SetActive(false);
                    if(_setForRarity != RarityTag.Common)
                    {
                        Frame.sprite = LeveledCardPresets.Instance.CoolDownBarForCommonCard;
                    }
                }

                if(Separator)
                {
                    Separator.gameObject.SetActive(false);
                    if(_setForRarity != RarityTag.Common)
                    {
                        Separator.color = LeveledCardPresets.Instance.ColorForCommonCard;
                    }
                }

                _setForRarity = RarityTag.Common;
                _setSeparatorForNum = -1;
                return;
            }

            Frame.gameObject.SetActive(true);
            Fill.gameObject.SetActive(true);
            // The separator is chosen by segment count and rebuilt only when max changes. A count
            // of 1 or less hides it, and 2 to 5 pick matching sprites. Any other count logs an
            // error and keeps the previous sprite and visibility.
            if(max != _setSeparatorForNum)
            {
                _setSeparatorForNum = max;
                if(max <= 1)
                {
                    Separator.gameObject.SetActive(false);
                }
                else
                {
                    Sprite separator = null;
                    switch(max)
                    {
                        case 2:
                        {
                            separator = LeveledCardPresets.Instance.Separator2;
                            break;
                        }
                        case 3:
                        {
                            separator = LeveledCardPresets.Instance.Separator3;
                            break;
                        }
                        case 4:
                        {
                            separator = LeveledCardPresets.Instance.Separator4;
                            break;
                        }
                        case 5:
                        {
                            separator = LeveledCardPresets.Instance.Separator5;
                            break;
                        }
                        default:
                        {
                            Debug.LogError("Set separator for " + max);
                            break;
                        }
                    }

                    if(null != separator)
                    {
                        Separator.gameObject.SetActive(true);
                        Separator.sprite = separator;
                    }
                }
            }
            
            // Color and frame are reassigned only when the rarity changes.
            if(_setForRarity != rarity)
            {
                Sprite spriteToSet = null;
                var colorForSep = LeveledCardPresets.Instance.GetBackgroundColor(rarity);
                spriteToSet = LeveledCardPresets.Instance.GetCooldownBar(rarity);
                
                _setForRarity = rarity;
                Separator.color = colorForSep;
                Frame.sprite = spriteToSet;
            }
            
            if(max > 0)
            {
                // The fill runs from 0.1 at the start of a cooldown to 0.9 when it ends. Example:
                // max 4 and time 1 give 0.8 × 3/4 + 0.1 = 0.7. A max of zero or less empties it.
                Fill.fillAmount = 0.8f * ((float) (max - time) / max) + 0.1f;
            }
            else
            {
                Fill.fillAmount = 0;
            }
        }

        /// <summary>
        /// Used where the ability is only shown: clickable, with no countdown text and no skip
        /// marker.
        /// </summary>
        internal void ShowOnly()
        {
            if(Button)
            {
                Button.interactable = true;
            }
            
            if(Text)
            {
                Text.gameObject.SetActive(false);
            }
            if(SkipUse)
            {
                SkipUse.gameObject.SetActive(false);
            }
        }
    }
}

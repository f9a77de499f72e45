/*
 * Puts a character's head, body, hand, hat and accessory sprites onto a UI rig of Image
 * components, a world rig of SpriteRenderers, or both. The SetPlayer overloads narrow step by
 * step. Saved settings with levels become plain settings, and the card ID is looked up to an
 * avatar definition. Hat and accessory IDs are turned into sprites, with None becoming null, and
 * the last overload writes everything to whichever views are assigned. Hat and accessory positions
 * are rebuilt from positions captured on first use, and ResetHandRotation only straightens the
 * hands.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using DorlaVia.ExtensionMethods;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards.Player
{
    public class PlayerAvatarController : MonoBehaviour
    {
        /// <summary>
        /// When false, SetPlayer still swaps sprites and shows or hides hat and accessory, but
        /// leaves their positions and draw order untouched.
        /// </summary>
        public bool AllowPosOffsets = true;
        public PlayerAvatarImageView ImageView;
        public PlayerAvatarSpriteView SpriteView;
        public CharacterCardID CardId;
        
        /// <summary>
        /// Hat's local position before any offset, captured on the first SetPlayer that finds a hat
        /// object; later offsets are added to this base, not to the current position.
        /// </summary>
        private Vector3? _defaultHatLocalPos;
        /// <summary>
        /// Same role as _defaultHatLocalPos, for the accessory object.
        /// </summary>
        private Vector3? _defaultGlassesLocalPos;
        /// <summary>
        /// World-rig counterparts of _defaultHatLocalPos and _defaultGlassesLocalPos.
        /// </summary>
        private Vector3? _defaultSpriteHatLocalPos;
        private Vector3? _defaultSpriteGlassesLocalPos;

        public void SetPlayer(CharacterSettingsWithLvls characterSettingsWithLvls)
        {
            SetPlayer(characterSettingsWithLvls.WithoutLevels());
        }
        
        public void SetPlayer(CharacterSettings characterSettings)
        {
            // Only the card's avatar definition is used from the card; hat and accessory come from
            // the settings.
            var cardDef = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(characterSettings.CardID);
            SetPlayer(cardDef.AvatarDefinition, characterSettings.HatID,characterSettings.AccessoryID );
        }

        public void SetPlayer(PlayerAvatarDefinition playerAvatarDefinition,  HatID hatID, AccessoryID accessoryID)
        {
            HatSpriteAndID? hatSprite = null;
            AccessorySpriteAndID? accessorySprite = null;
            
            // HatID.None leaves the sprite null, which later hides the hat object instead of
            // showing an empty image.
            if (hatID != HatID.None)
                hatSprite = Singleton<LeveledCardPresets>.Instance.GetHatSprite(hatID);

            if (accessoryID != AccessoryID.None)
                accessorySprite = Singleton<LeveledCardPresets>.Instance.GetAccessorySprite(accessoryID);

            SetPlayer(playerAvatarDefinition, hatSprite, accessorySprite);
        }
        
        /// <summary>
        /// Both views are filled independently; either may be unassigned and every part inside them
        /// is null-checked, so a rig may omit parts. With a null definition only hat and accessory
        /// sprites and visibility change.
        /// </summary>
        public void SetPlayer(PlayerAvatarDefinition playerAvatarDefinition, HatSpriteAndID? hatSprite = null, AccessorySpriteAndID? accessorySprite = null)
        {
            if (ImageView != null)
            {
                // All sprite views will be of the same character - set head, body etc.
                if (playerAvatarDefinition != null)
                {
                    if (ImageView.Head != null)
                        ImageView.Head.sprite = playerAvatarDefinition.HeadSprite;

                    if (ImageView.Body != null)
                        ImageView.Body.sprite = playerAvatarDefinition.BodySprite;

                    if (ImageView.LeftHand != null)
                        ImageView.LeftHand.sprite = playerAvatarDefinition.HandSprite;

                    if (ImageView.RightHand != null)
                        ImageView.RightHand.sprite = playerAvatarDefinition.HandSprite;

                    if(ImageView.Hat != null)
                    {
                        // Captured before the first write below, so the base is the position the
                        // hat had in the scene.
                        if (_defaultHatLocalPos == null)
                            _defaultHatLocalPos = ImageView.Hat.transform.localPosition;

                        if (AllowPosOffsets)
                        {
                            var hatOffSet = (Vector3)playerAvatarDefinition.HatOffset;
                            // Assignment rather than += resets the hat each call: with a base of
                            // (0, 50, 0) and HatOffset (5, -10) the hat sits at (5, 40, 0) however
                            // often SetPlayer runs.
                            ImageView.Hat.transform.localPosition = _defaultHatLocalPos.Value + hatOffSet;
                        }
                    }

                    if (ImageView.Accessory != null)
                    {
                        if (_defaultGlassesLocalPos == null)
                            _defaultGlassesLocalPos = ImageView.Accessory.transform.localPosition;

                        if (AllowPosOffsets)
                        {
                            var accessoryOffset = (Vector3)playerAvatarDefinition.AccessoryOffset;
                            ImageView.Accessory.transform.localPosition = _defaultGlassesLocalPos.Value + accessoryOffset;
                        }
                    }
                }

                // Depending on priority of Hat or Accessory be more in front than the other
                float ZOffset = 0f;
                
                // ZOffset keeps the hat sprite's z, used as a layering priority rather than a
                // position; it stays 0 when there is no hat or offsets are off.
                if (ImageView.Hat != null)
                {
                    // The hat object is shown only when a sprite was resolved, so HatID.None hides
                    // it.
                    ImageView.Hat.gameObject.SetActive(hatSprite != null);
                    if (hatSprite != null)
                    {
                        ImageView.Hat.sprite = hatSprite.Value.Image;
                        if (AllowPosOffsets)
                        {
                            // Only x and y of the hat sprite's own offset are added on top of the
                            // definition offset; z is set aside in ZOffset.
                            ImageView.Hat.transform.localPosition += hatSprite.Value.PosOffset.WithZ(0);
                            ZOffset = hatSprite.Value.PosOffset.z;
                        }
                    }
                }

                if (ImageView.Accessory != null)
                {
                    ImageView.Accessory.gameObject.SetActive(accessorySprite != null);
                    
                    if (accessorySprite != null)
                    {
                        ImageView.Accessory.sprite = accessorySprite.Value.Image;
                        if (AllowPosOffsets)
                        {
                            ImageView.Accessory.transform.localPosition += accessorySprite.Value.PosOffset.WithZ(0);
                            // Higher z means further front: an accessory with z 1 under a hat with
                            // z 2 becomes the first sibling and is drawn before every sibling, so
                            // behind the hat. Equal z, or no hat and a z of 0 or more, makes it
                            // the last sibling, drawn in front, since UI children draw in sibling
                            // order.
                            if (accessorySprite.Value.PosOffset.z < ZOffset)
                            {
                                ImageView.Accessory.transform.SetAsFirstSibling();
                            }
                            else
                            {
                                ImageView.Accessory.transform.SetAsLastSibling();
                            }
                        }
                    }
                }
            }

            // The world rig repeats the UI logic but scales every offset by 0.01; for example
            // HatOffset (20, 10) moves the sprite hat by (0.2, 0.1).
            if (SpriteView != null)
            {
                if (playerAvatarDefinition != null)
                {
                    if (SpriteView.Head != null)
                        SpriteView.Head.sprite = playerAvatarDefinition.HeadSprite;

                    if (SpriteView.Body != null)
                        SpriteView.Body.sprite = playerAvatarDefinition.BodySprite;

                    if (SpriteView.LeftHand != null)
                        SpriteView.LeftHand.sprite = playerAvatarDefinition.HandSprite;

                    if (SpriteView.RightHand != null)
                        SpriteView.RightHand.sprite = playerAvatarDefinition.HandSprite;

                    if (SpriteView.Hat != null)
                    {
                        if (_defaultSpriteHatLocalPos == null)
                            _defaultSpriteHatLocalPos = SpriteView.Hat.transform.localPosition;

                        if (AllowPosOffsets)
                        {
                            var hatOffSet = (Vector3)(0.01f*playerAvatarDefinition.HatOffset);
                            SpriteView.Hat.transform.localPosition = _defaultSpriteHatLocalPos.Value + hatOffSet;
                        }
                    }

                    if (SpriteView.Accessory != null)
                    {
                        if (_defaultSpriteGlassesLocalPos == null)
                            _defaultSpriteGlassesLocalPos = SpriteView.Accessory.transform.localPosition;

                        if (AllowPosOffsets)
                        {
                            var accessoryOffset = (Vector3)(0.01f*playerAvatarDefinition.AccessoryOffset);
                            SpriteView.Accessory.transform.localPosition = _defaultSpriteGlassesLocalPos.Value + accessoryOffset;
                        }
                    }
                }

                // Depending on priority of Hat or Accessory be more in front than the other
                float ZOffset = 0f;

                if (SpriteView.Hat != null)
                {
                    SpriteView.Hat.gameObject.SetActive(hatSprite != null);

                    if (hatSprite != null)
                    {
                        SpriteView.Hat.sprite = hatSprite.Value.Image;

                        if (AllowPosOffsets)
                        {
                            SpriteView.Hat.transform.localPosition += 0.01f*hatSprite.Value.PosOffset.WithZ(0);
                            ZOffset = hatSprite.Value.PosOffset.z;
                        }
                    }
                }

                if (SpriteView.Accessory != null)
                {
                    SpriteView.Accessory.gameObject.SetActive(accessorySprite != null);
                    
                    if (accessorySprite != null)
                    {
                        SpriteView.Accessory.sprite = accessorySprite.Value.Image;
                        if (AllowPosOffsets)
                        {
                            SpriteView.Accessory.transform.localPosition += 0.01f*accessorySprite.Value.PosOffset.WithZ(0);
                            // SpriteRenderers ignore sibling order, so the same z comparison picks
                            // a sortingOrder instead: 3 when the accessory's z is below the hat's,
                            // 5 otherwise, with the higher value drawn on top within its sorting
                            // layer.
                            if (accessorySprite.Value.PosOffset.z < ZOffset)
                            {
                                SpriteView.Accessory.sortingOrder = 3;
                            }
                            else
                            {
                                SpriteView.Accessory.sortingOrder = 5;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets each assigned hand's world rotation, not its local one, to identity, so the hands
        /// end up upright however their parents are rotated.
        /// </summary>
        public void ResetHandRotation()
        {
            if (ImageView != null)
            {
                if (ImageView.LeftHand != null)
                    ImageView.LeftHand.transform.rotation = Quaternion.Euler(0f, 0f, 0f);

                if (ImageView.RightHand != null)
                    ImageView.RightHand.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            }

            if (SpriteView != null)
            {
                if (SpriteView.LeftHand != null)
                    SpriteView.LeftHand.transform.rotation = Quaternion.Euler(0f, 0f, 0f);

                if (SpriteView.RightHand != null)
                    SpriteView.RightHand.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// Image parts that SetPlayer fills; any field may be left empty and is then skipped.
    /// </summary>
    public class PlayerAvatarImageView : MonoBehaviour
    {
        public Image Head;
        public Image Body;
        public Image LeftHand;
        public Image RightHand;
        public Image Hat;
        public Image Accessory;
    }

    /// <summary>
    /// World-space counterpart of PlayerAvatarImageView; SetPlayer overwrites Accessory's
    /// sortingOrder when offsets are allowed.
    /// </summary>
    public class PlayerAvatarSpriteView : MonoBehaviour
    {
        public SpriteRenderer Head;
        public SpriteRenderer Body;
        public SpriteRenderer LeftHand;
        public SpriteRenderer RightHand;
        public SpriteRenderer Hat;
        public SpriteRenderer Accessory;
    }
}

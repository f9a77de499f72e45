/*
 * Shows one team slot in a match. An empty slot hides the head image and shadow; an occupied slot
 * shows the head sprite found by the player's card ID in the avatar presets.
 */
using Assets.Scripts.Objects.ActorControl;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

public class MatchPlayerSlotController : MonoBehaviour
{
  [SerializeField]
  private Image _headImage;
  [SerializeField]
  private GameObject _shadowBg;

  private MatchPlayer _associatedPlayer;

  public void SetOccupied(bool isSlotOccupied)
  {
    _shadowBg.SetActive(isSlotOccupied);
    _headImage.gameObject.SetActive(isSlotOccupied);
  }

  public void SetPlayerIcon(CharacterCardID cardID)
  {
    // The card ID must have an entry in AvatarsForPlayers; otherwise Find returns null and the
    // chained access throws.
    _headImage.sprite =
        Singleton<LeveledCardPresets>.Instance
      .AvatarsDefinition
      .AvatarsForPlayers
      .Find(card => card.CardId == cardID)
      .AvatarDefinition
      .HeadSprite;
  }

  public void InitializeFromMatchPlayer(MatchPlayer player)
  {
    _associatedPlayer = player;

    // A null player and CharacterCardID.DEFAULT both count as an empty slot.
    if (player == null || player.CardID == CharacterCardID.DEFAULT)
    {
      SetOccupied(false);
      return;
    }

    SetOccupied(true);
    SetPlayerIcon(player.CardID);
  }
}

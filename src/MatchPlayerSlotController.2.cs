using Assets.Scripts.Core;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;
using UnityEngine.UI;


public class MatchPlayerSlotController : MonoBehaviour
{
    [SerializeField] Image _headImage;
    [SerializeField] GameObject _shadowBg;

    MatchPlayer _associatedPlayer;

    public void SetOccupied(bool isSlotOccupied)
    {
        _shadowBg.SetActive(isSlotOccupied);
        _headImage.gameObject.SetActive(isSlotOccupied);
    }

    public void SetPlayerIcon(CardID cardID)
    {
        _headImage.sprite = Singleton<LeveledCardPresets>.Instance.AvatarsDefinition.AvatarsForPlayers.Find(card => card.CardId == cardID).AvatarDefinition.HeadSprite;
    }

    public void InitializeFromMatchPlayer(MatchPlayer player)
    {
        // Stored even for empty slots, so it always reflects the last call.
        _associatedPlayer = player;

        // Null and Undefined both mean an empty slot: shadow and head are hidden and no sprite
        // lookup runs.
        if (player == null || player.CardID == CardID.Undefined)
        {
            SetOccupied(false);
            return;
        }

        SetOccupied(true);
        SetPlayerIcon(player.CardID);
    }
}

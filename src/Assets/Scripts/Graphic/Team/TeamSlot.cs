/*
 * Base class for one team position slot. Each subclass chooses the card for its position in
 * InitializeSlot and applies it through SetCard, which shows or hides the attached card view and
 * keeps Occupied in step with it.
 */
namespace Assets.Scripts.Graphic.Team
{
    using Objects.LeveledCards.Presets;
    using LeveledCards;
    using UnityEngine;

	public  abstract class TeamSlot : MonoBehaviour {
		public bool Occupied;
		public int Position;
		public PlayerCardController AttachedPlayerCard;
		
		public abstract void InitializeSlot();
		
		protected void SetCard(CharacterCardID positionID)
		{
			if (positionID == CharacterCardID.NONE)
			{
				AttachedPlayerCard.gameObject.SetActive(false);
				Occupied = false;
			}
			else
			{
				AttachedPlayerCard.SimpleShow = false;
				AttachedPlayerCard.gameObject.SetActive(true);
				AttachedPlayerCard.InAlbum = false;
				
				AttachedPlayerCard.InTeam = true;
				AttachedPlayerCard.LinkCard(positionID);
				AttachedPlayerCard.RemoveHighlight();
				
				Occupied = true;
			}
		}
	}
}

/*
 * Card data wrapper for accessories, keyed by AccessoryID, with its own cache and signals.
 */
namespace Assets.Scripts.Data.Cards
{
    public class AccessoryCardData : ABaseCardData<Character.AccessoryID, AccessoryCardData>
    {
    }
}

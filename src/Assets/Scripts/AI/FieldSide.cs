/*
 * The half of the pitch a player defends. The home side is the left one.
 */
namespace Assets.Scripts.AI
{
    public enum FieldSide
    {
        Left,
        Right,
        Home = Left
    }
}

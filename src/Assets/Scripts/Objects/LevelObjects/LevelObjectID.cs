/*
 * Names a level prop that a match places on the pitch; the level props presets map each ID to its
 * prefab. No prop is defined yet, so None is the only ID.
 */
namespace Assets.Scripts.Objects.LevelObjects
{
    public enum LevelObjectID
    {
        None
    }
}

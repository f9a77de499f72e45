namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    /// <summary>
    /// Class of a character card. The classes start at 1 so that class N shows the race image at
    /// index N - 1 (LeveledCardPresets.GetPlayerClassSprite); Undefined has no image.
    /// </summary>
    public enum PlayerClassTag
    {
        Undefined,
        Attack,
        Tank,
        Assassin,
        Support
    }
}

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// What a card view shows for its card, worked out from the card's lock, ownership, upgrade
    /// readiness and selection.
    /// </summary>
    public enum CardState
    {
        /// <summary>
        /// Not yet available at the player's level.
        /// </summary>
        Locked,
        /// <summary>
        /// Available and holding enough cards to unlock or upgrade.
        /// </summary>
        ReadyToUnlock,
        /// <summary>
        /// As ReadyToUnlock, but not yet seen by the player.
        /// </summary>
        New,
        /// <summary>
        /// Owned and complete.
        /// </summary>
        Active,
        /// <summary>
        /// Active and the selected character's card.
        /// </summary>
        InTeam,
        /// <summary>
        /// Available but not yet collected.
        /// </summary>
        NonActive
    }
}

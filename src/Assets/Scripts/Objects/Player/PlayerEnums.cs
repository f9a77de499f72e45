namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// Which side's player a controller is: player1 plays on the left, player2 on the right.
    /// </summary>
    public enum Players
    {
        player1,
        player2
    }

    /// <summary>
    /// The player a brain, charger or shield belongs to (Player1 left, Player2 right).
    /// </summary>
    public enum PlayerIndex
    {
        Player1,
        Player2
    }

    /// <summary>
    /// Where a player is in a jump.
    /// </summary>
    public enum JumpPhase
    {
        OnGround,
        Rising,
        Falling
    }
}

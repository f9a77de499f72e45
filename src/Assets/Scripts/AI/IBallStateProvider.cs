using UnityEngine;

namespace Assets.Scripts.AI
{
    /// <summary>
    /// The state of the ball that brains read.
    /// </summary>
    public interface IBallStateProvider
    {
        Vector3 Position { get; }
        Vector2 Velocity { get; }
    }
}

/*
 * The state of a player that brains and the kick maths read: where it stands and whether it may act.
 */
using UnityEngine;

namespace Assets.Scripts.AI
{
    public interface IPlayerStateProvider
    {
        Vector3 Position { get; }
        bool ControlsEnabled { get; }
    }
}

/*
 * Something that can show an alert badge (a reward to claim, a new item): whether it alerts now,
 * and a signal with the new state whenever that changes.
 */
using strange.extensions.signal.impl;

namespace Assets.Scripts.Graphic.Hints
{
    public interface IAlertHint
    {
        bool IsAlertActive { get; }

        Signal<bool> SignalAlertStateChanged { get; }
    }
}

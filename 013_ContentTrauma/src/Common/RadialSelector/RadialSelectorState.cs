using Robust.Shared.GameObjects;
using System;
using System.Collections.Generic;
using Robust.Shared.Serialization;

namespace Content.Trauma.Common.RadialSelector;

/// <summary>
/// Radial selector UI state.
/// Sent from server to client.
/// </summary>
[Serializable, NetSerializable]
public sealed class RadialSelectorState : BoundUserInterfaceState
{
    public List<RadialSelectorEntry> Entries;

    public RadialSelectorState(List<RadialSelectorEntry> entries)
    {
        // Keeps the caller's list itself, so changing that list afterwards also changes this
        // state.
        Entries = entries;
    }
}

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

    /// <summary>
    /// Set when the server opens the menu together with this state.
    /// </summary>
    public bool Open;

    public RadialSelectorState(List<RadialSelectorEntry> entries, bool open = false)
    {
        Open = open;
        // Keeps the caller's list itself, so changing that list afterwards also changes this
        // state.
        Entries = entries;
    }
}

using Robust.Shared.GameObjects;
using System;
using Robust.Shared.Serialization;

namespace Content.Trauma.Common.RadialSelector;

/// <summary>
/// Radial selector UI selected message, sent from the client to the server.
/// </summary>
[Serializable, NetSerializable]
public sealed class RadialSelectorSelectedMessage : BoundUserInterfaceMessage
{
    /// <summary>
    /// Readonly, so fixed once the message is built; the server receives whatever string the client
    /// sent.
    /// </summary>
    public readonly string SelectedItem;

    public RadialSelectorSelectedMessage(string selectedItem)
    {
        SelectedItem = selectedItem;
    }
}

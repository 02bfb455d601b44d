/*
 * Registered, networked component naming a required UI key enum value and an optional slot string.
 */
using System;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Content.Velrivo.Common.ModSuits;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent]
[NetworkedComponent]
public sealed partial class ModOpenUiModuleComponent : Component
{
    [DataField(required: true)]
    public Enum Key;

    /// <summary>
    /// Null when omitted from data.
    /// </summary>
    [DataField]
    public string? Slot;
}

/*
 * Server-side component that stores one RadCollectorState value on an entity and has no logic of
 * its own.
 */
using Content.Velrivo.Shared.Singularity.Components;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Singularity;

[RegisterComponent]
public sealed partial class RadCollectorSignalComponent : Component
{
    /// <summary>
    /// DataField lets this value be read from entity data and written back when the entity is
    /// serialized.
    /// </summary>
    [DataField]
    public RadCollectorState LastState;
}

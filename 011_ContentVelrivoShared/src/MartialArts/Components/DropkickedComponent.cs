/*
 * Per-entity data for a dropkicked entity, with every field loadable from prototype data through
 * DataField.
 */
using System;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using System.Collections.Generic;

namespace Content.Velrivo.Shared.MartialArts.Components;

[RegisterComponent]
public sealed partial class DropkickedComponent : Component
{
    [DataField]
    public SoundSpecifier? BreakThroughSound;

    /// <summary>
    /// Starts at TimeSpan.Zero unless data sets it.
    /// </summary>
    [DataField]
    public TimeSpan BreakThroughEnd = TimeSpan.Zero;

    /// <summary>
    /// These lists hold prototype ids, not entities, and start empty, so nothing is listed unless
    /// data supplies ids.
    /// </summary>
    [DataField]
    public List<EntProtoId> BreakableWindows = new();

    [DataField]
    public List<EntProtoId> BreakableGrilles = new();
}

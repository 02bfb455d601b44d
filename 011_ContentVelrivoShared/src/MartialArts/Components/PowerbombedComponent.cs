/*
 * Per-entity data for a powerbombed entity: a slam time that starts at zero and a list of table
 * prototype ids read from data.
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
public sealed partial class PowerbombedComponent : Component
{
    [DataField]
    public TimeSpan SlamTime = TimeSpan.Zero;

    /// <summary>
    /// Serialized under the explicit key breakableTables, the same key as the list on
    /// WrestlingPowerbombPerformedEvent.
    /// </summary>
    [DataField("breakableTables")]
    public List<EntProtoId> BreakableTables = new();
}

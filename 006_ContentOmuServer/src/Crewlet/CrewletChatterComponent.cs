using System;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;
using Robust.Shared.Utility;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Says something - a line, or a bare emote - at intervals picked from a range.
/// Server-side; how often is data.
/// </summary>
[RegisterComponent, AutoGenerateComponentPause]
public sealed partial class CrewletChatterComponent : Component
{
    /// <summary>
    /// Absolute times. They are saved as offsets from the current time and shifted while the entity
    /// is paused.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan NextLine;

    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan NextEmote;

    /// <summary>
    /// Each wait is picked between MinInterval and MaxInterval, so MinInterval should not exceed
    /// MaxInterval.
    /// </summary>
    [DataField]
    public TimeSpan MinInterval = TimeSpan.FromSeconds(5);

    [DataField]
    public TimeSpan MaxInterval = TimeSpan.FromSeconds(64);
}

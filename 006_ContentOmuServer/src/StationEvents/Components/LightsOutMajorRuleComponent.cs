using Content.Omu.Server.StationEvents.Events;
using Content.Server.Lightning;
using Content.Shared.StationEvents.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Server.StationEvents.Components;

/// <summary>
/// Attached to a <see cref="Content.Server.StationEvents.Components.StationEventComponent"/> to specify how
/// likely lights are to be damaged.
/// </summary>
[RegisterComponent]
[Access(typeof(LightsOutMajorRule))]
public sealed partial class LightsOutMajorRuleComponent : LightsOutRuleComponent
{
    /// <summary>
    /// Replaces the base rule's damage chance for this event, as a probability.
    /// </summary>
    public override float DamageProbability { get; set; } = 0.2f;
}

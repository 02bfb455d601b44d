using Content.Shared.Roles;
using Robust.Shared.Prototypes;

namespace Content.Omu.Shared.StationEvents.SecretDoublePlus;

/// <summary>
/// Chaos per second that living antags add to the game director: by antag role, and by each
/// objective they have not completed, by the objective's component.
/// </summary>
[Prototype]
public sealed partial class AmbientAntagChaosRatesPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;

    [DataField]
    public Dictionary<string, PresenceChaosEntry> Presence = new();

    [DataField]
    public Dictionary<string, ObjectiveChaosEntry> Objectives = new();
}

[DataDefinition]
public sealed partial class PresenceChaosEntry
{
    [DataField]
    public List<ProtoId<AntagPrototype>> Antags = new();

    [DataField]
    public AmbientChaos Rates = new();
}

[DataDefinition]
public sealed partial class ObjectiveChaosEntry
{
    /// <summary>Component names, as registered.</summary>
    [DataField]
    public List<string> Components = new();

    [DataField]
    public AmbientChaos Rates = new();
}

/// <summary>
/// A chaos rate that stays whole for ExpectedTime, then falls to zero over DecayPeriod.
/// </summary>
[DataDefinition]
public sealed partial class AmbientChaos
{
    [DataField]
    public float Chaos;

    [DataField]
    public TimeSpan ExpectedTime;

    [DataField]
    public TimeSpan DecayPeriod;
}

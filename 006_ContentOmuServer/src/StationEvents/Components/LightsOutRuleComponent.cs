using Content.Shared.Damage;

namespace Content.Omu.Server.StationEvents.Components;

/// <summary>
/// What a lights-out event keeps: when the flicker ends and smashing starts, the lights to damage
/// and how far along them it is.
/// </summary>
public abstract partial class LightsOutRuleComponent : Component
{
    /// <summary>Chance that each target light is damaged.</summary>
    [DataField]
    public virtual float DamageProbability { get; set; }

    [DataField]
    public DamageSpecifier Damage = new();

    /// <summary>Lights flicker until this time, then are damaged one a tick; null once all are done.</summary>
    [ViewVariables]
    public TimeSpan? SmashingTime;

    [ViewVariables]
    public List<EntityUid> Targets = new();

    [ViewVariables]
    public int TargetIndex;
}

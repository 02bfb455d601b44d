using Content.Omu.Server.Crewlet;
using Content.Omu.Shared.EntityEffects.Effects;
using Content.Shared.Body.Components;
using Content.Shared.EntityEffects;

namespace Content.Omu.Server.EntityEffects;

/// <summary>
/// Applies <see cref="CrewletGestationEntityEffect"/> to a body with blood: a full dose there starts a crewlet.
/// </summary>
public sealed class CrewletGestationEntityEffectSystem : EntityEffectSystem<BloodstreamComponent, CrewletGestationEntityEffect>
{
    [Dependency] private readonly CrewletGestationSystem _gestation = default!;

    protected override void Effect(Entity<BloodstreamComponent> entity, ref EntityEffectEvent<CrewletGestationEntityEffect> args)
        => _gestation.Trigger(entity, args.Effect);
}

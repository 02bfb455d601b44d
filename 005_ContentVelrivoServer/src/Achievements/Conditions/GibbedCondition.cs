using Content.Shared.Body.Components;
using Content.Shared.Body.Events;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom.Prototype;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Fires when a body is gibbed.
/// The condition's progress value is equal to the number of times the entity was gibbed.
/// </summary>
public sealed partial class GibbedCondition : AchievementCondition;

/// <summary>
/// Standard <see cref="AchievementConditionSystem{T}"/> implementation that listens to
/// BeingGibbedEvent and progresses <see cref="GibbedCondition"/> achievements by one,
/// <see cref="EntityUid">per entity</see>.
/// </summary>
public sealed partial class GibbedConditionSystem : AchievementConditionSystem<GibbedCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        // Bound to BodyComponent, so only entities with a body can progress.
        SubscribeLocalEvent<BodyComponent, BeingGibbedEvent>(OnGibbed);
    }

    private void OnGibbed(Entity<BodyComponent> ent, ref BeingGibbedEvent args)
    {
        // Credit goes to the gibbed entity itself, not to whatever caused the gib; each gib adds
        // one.
        ProgressAll(ent.Owner, 1);
    }
}

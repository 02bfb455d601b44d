using Content.Velrivo.Common.Gatherable;
using Content.Server.Gatherable.Components;
using Content.Shared.Projectiles;
using Content.Shared.Whitelist;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom.Prototype;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Fires when an entity with a gatherable component is gathered by an entity.
/// A whitelist can be configured to instead filter based on the resource itself.
/// If the gathering entity is the projectile of a gun, its shooter gets credit instead.
/// The condition's progress value is equal to the number of matched gatherables collected.
/// </summary>
public sealed partial class GatherCondition : AchievementCondition
{
    /// <summary>
    /// Checked against the gathered resource, not the gatherer; null lets every gatherable count.
    /// </summary>
    [DataField]
    public EntityWhitelist? Whitelist;
}

/// <summary>
/// Standard <see cref="AchievementConditionSystem{T}"/> implementation that listens to gatherable
/// events and progresses <see cref="GatherCondition"/> achievements by one.
/// </summary>
public sealed partial class GatherConditionSystem : AchievementConditionSystem<GatherCondition>
{
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<GatherableComponent, GatheredEvent>(OnGathered);
    }

    private void OnGathered(Entity<GatherableComponent> ent, ref GatheredEvent args)
    {
        // A gather with no gatherer credits nobody.
        if (args.Gatherer is not { } gatherer)
            return;

        // A projectile with a shooter passes credit to the shooter; a projectile without one keeps
        // the credit.
        if (TryComp(gatherer, out ProjectileComponent? projectile) && projectile.Shooter is { } shooter)
            gatherer = shooter;

        foreach (var (data, cond) in Entries)
        {
            // Each entry is filtered on its own, so one gather can add one to several
            // achievements.
            if (!_whitelist.IsWhitelistPassOrNull(cond.Whitelist, ent))
                continue;

            Achievements.AddProgress(gatherer, data, 1);
        }
    }
}

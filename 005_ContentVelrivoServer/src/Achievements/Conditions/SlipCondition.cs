using Content.Velrivo.Shared.Achievements;
using Content.Shared.Slippery;
using Content.Shared.Whitelist;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Achievement condition that increments progress whenever an entity with <see cref="SlipperyComponent"/> slips.
/// </summary>
public sealed partial class SlipCondition : AchievementCondition
{
    /// <summary>
    /// Used for filtering which slippery entities should increment progress.
    /// </summary>
    [DataField]
    public EntityWhitelist? Whitelist;
}

/// <summary>
/// Achievement system that increments progress whenever an entity with <see cref="SlipperyComponent"/> slips.
/// </summary>
public sealed class SlipConditionSystem : AchievementConditionSystem<SlipCondition>
{
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<SlipperyComponent, SlipEvent>(OnSlip);
    }

    /// <summary>
    /// The event is raised on the slippery object; each matching condition adds one progress to the
    /// entity that slipped, not to the object.
    /// </summary>
    private void OnSlip(Entity<SlipperyComponent> ent, ref SlipEvent args)
    {
        foreach (var (achievement, comp) in Entries)
        {
            // A null whitelist passes, so a condition without one counts every slip.
            if (!_whitelist.IsWhitelistPassOrNull(comp.Whitelist, ent))
                continue;

            Achievements.AddProgress(args.Slipped, achievement, 1);
        }
    }
}

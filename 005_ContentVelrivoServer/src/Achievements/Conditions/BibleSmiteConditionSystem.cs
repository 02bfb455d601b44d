/*
 * Credits the user of a bible smite with progress on smite conditions, filtered by the prototype
 * of the mob that was smitten.
 */
using Content.Velrivo.Shared.Bible;
using Content.Shared.Mobs.Components;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Handles <see cref="BibleSmiteCondition"/>.
/// </summary>
/// <seealso cref="PrototypeFilteredConditionSystem{T}"/>
public sealed class BibleSmiteConditionSystem : PrototypeFilteredConditionSystem<BibleSmiteCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<MobStateComponent, BibleSmiteUsed>(OnSmite);
    }

    private void OnSmite(Entity<MobStateComponent> ent, ref BibleSmiteUsed args)
    {
        // If the smitten mob has no prototype, GetProto returns null. Only conditions with no
        // prototype filter then gain progress.
        ProgressMatching(args.User, GetProto(ent));
    }
}

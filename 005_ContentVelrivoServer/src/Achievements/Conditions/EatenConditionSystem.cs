/*
 * Credits the eater with eaten-condition progress when a mob is fully eaten, filtered by the eaten
 * mob's prototype.
 */
using Content.Shared.Mobs.Components;
using Content.Shared.Nutrition;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Handles <see cref="EatenCondition"/>.
/// </summary>
/// <seealso cref="PrototypeFilteredConditionSystem{T}"/>
public sealed class EatenConditionSystem : PrototypeFilteredConditionSystem<EatenCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<MobStateComponent, FullyEatenEvent>(OnEaten);
    }

    private void OnEaten(Entity<MobStateComponent> ent, ref FullyEatenEvent args)
    {
        // A mob without a prototype yields null. Only conditions with no prototype filter then
        // advance.
        ProgressMatching(args.User, GetProto(ent));
    }
}

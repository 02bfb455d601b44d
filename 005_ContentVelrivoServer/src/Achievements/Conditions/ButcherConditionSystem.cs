/*
 * Awards butcher-condition progress when a mob is about to be butchered. The credit goes to
 * whoever wields the weapon, filtered by the mob's prototype.
 */
using Content.Velrivo.Common.Kitchen;
using Content.Shared.Mobs.Components;
using Robust.Shared.Containers;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Handles <see cref="ButcherCondition"/>.
/// </summary>
/// <seealso cref="PrototypeFilteredConditionSystem{T}"/>
public sealed class ButcherConditionSystem : PrototypeFilteredConditionSystem<ButcherCondition>
{
    [Dependency] private readonly SharedContainerSystem _container = default!;

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<MobStateComponent, BeforeBeingButcheredEvent>(OnButchered);
    }

    private void OnButchered(Entity<MobStateComponent> ent, ref BeforeBeingButcheredEvent args)
    {
        // Butchering without a weapon gives no progress to anyone.
        if (args.Weapon is not { } weapon)
            return;

        // get the first actor or owning entity
        var player = HasComp<ActorComponent>(weapon)
            ? weapon
            : _container.TryGetContainingContainer(weapon, out var container)
                ? container.Owner
                : weapon;

        ProgressMatching(player, GetProto(ent));
    }
}

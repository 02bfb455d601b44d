/*
 * Awards progress when a player-controlled entity is polymorphed. The credit goes to the new form
 * itself, filtered by that form's prototype.
 */
using Content.Shared.Polymorph;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Handles <see cref="PolymorphedIntoCondition"/>.
/// </summary>
/// <seealso cref="PrototypeFilteredConditionSystem{T}"/>
public sealed class PolymorphedIntoConditionSystem : PrototypeFilteredConditionSystem<PolymorphedIntoCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<ActorComponent, PolymorphedEvent>(OnPolymorphed);
    }

    private void OnPolymorphed(Entity<ActorComponent> ent, ref PolymorphedEvent args)
    {
        // Reverting to an earlier form does not count. Neither does the event when it reaches any
        // entity other than the newly created one.
        if (args.IsRevert || ent.Owner != args.NewEntity)
            return;

        // The polymorphed entity is credited, with its own prototype as the filter target.
        ProgressMatching(ent, GetProto(ent));
    }
}

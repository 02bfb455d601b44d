/*
 * Gives progress on every microwave-ID condition to the user who microwaves an entity carrying
 * both access and ID-card components.
 */
using Content.Server.Access.Systems;
using Content.Shared.Access.Components;
using Content.Shared.Kitchen;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Handles <see cref="MicrowaveIdCondition"/>.
/// </summary>
public sealed class MicrowaveIdConditionSystem : AchievementConditionSystem<MicrowaveIdCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        // Ordered after IdCardSystem's handling of the same microwave event.
        SubscribeLocalEvent<AccessComponent, BeingMicrowavedEvent>(OnMicrowaved,
            after: [typeof(IdCardSystem)]);
    }

    private void OnMicrowaved(Entity<AccessComponent> ent, ref BeingMicrowavedEvent args)
    {
        // Microwaving with no user gives no credit.
        if (args.User is not {} user)
            return;

        // mmm delicious fresh fuelless ID
        if (!HasComp<IdCardComponent>(ent))
            return;

        // There is no filter here, so each condition entry advances for this user.
        ProgressAll(user);
    }
}

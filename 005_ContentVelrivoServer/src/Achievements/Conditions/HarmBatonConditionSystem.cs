/*
 * Rewards hitting a humanoid with a stun baton that is switched off.
 */
using Content.Shared.Humanoid;
using Content.Shared.Item.ItemToggle;
using Content.Shared.Stunnable;
using Content.Shared.Weapons.Melee.Events;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class HarmBatonConditionSystem : AchievementConditionSystem<HarmBatonCondition>
{
    [Dependency] private readonly ItemToggleSystem _toggle = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<HumanoidAppearanceComponent, AttackedEvent>(OnAttacked);
    }

    private void OnAttacked(Entity<HumanoidAppearanceComponent> ent, ref AttackedEvent args)
    {
        // Hitting yourself does not count.
        if (args.User == ent.Owner)
            return;

        // Only an inactive stun baton qualifies; any other item, or a baton that is toggled on,
        // ends the check.
        if (!HasComp<StunbatonComponent>(args.Used) || _toggle.IsActivated(args.Used))
            return;

        // The attacker is credited, not the humanoid that was hit.
        ProgressAll(args.User, 1);
    }
}

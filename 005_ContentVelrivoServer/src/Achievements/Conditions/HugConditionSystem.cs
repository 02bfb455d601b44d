/*
 * Treats a successful interaction with another humanoid as a hug. Each entry is checked on its
 * own: it may require both names to match and may set conditions the hugger must meet.
 */
using Content.Shared.EntityConditions;
using Content.Shared.Humanoid;
using Content.Shared.Interaction.Events;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class HugConditionSystem : AchievementConditionSystem<HugCondition>
{
    [Dependency] private readonly SharedEntityConditionsSystem _conditions = default!;

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<HumanoidAppearanceComponent, InteractionSuccessEvent>(OnHugged);
    }

    private void OnHugged(Entity<HumanoidAppearanceComponent> ent, ref InteractionSuccessEvent args)
    {
        var user = args.User;

        // You can't hug yourself.
        if (user == ent.Owner)
            return;

        foreach (var (proto, entry) in Entries)
        {
            // The names are compared as exact strings, so names that differ only in letter case do
            // not match.
            if (entry.SameName && Name(user) != Name(ent))
                continue;

            if (entry.HuggerRequirements is { } requirements
                && !_conditions.TryConditions(user, requirements))
                continue;

            // When CreditTarget is true the hugged entity gets the point; otherwise the hugger
            // does.
            Achievements.AddProgress(entry.CreditTarget ? ent : user, proto, 1);
        }
    }
}

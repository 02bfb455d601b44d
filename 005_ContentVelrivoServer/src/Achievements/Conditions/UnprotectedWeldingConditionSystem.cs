/*
 * Rewards using a tool that needs eye protection while the user can see and is not shielded
 * enough.
 */
using Content.Shared.Eye.Blinding.Components;
using Content.Shared.Eye.Blinding.Systems;
using Content.Shared.Item;
using Content.Shared.Tools.Components;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class UnprotectedWeldingConditionSystem : AchievementConditionSystem<UnprotectedWeldingCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        // This handler is ordered before EyeProtectionSystem's handler for the same attempt.
        SubscribeLocalEvent<ItemComponent, ToolUseAttemptEvent>(OnToolUse,
            before: [typeof(EyeProtectionSystem)]);
    }

    private void OnToolUse(Entity<ItemComponent> ent, ref ToolUseAttemptEvent args)
    {
        // Skips cancelled attempts, items that do not need protection or have that need toggled
        // off, and users who cannot be blinded or are already blind.
        if (args.Cancelled
            || !TryComp<RequiresEyeProtectionComponent>(ent, out var req)
            || !req.Toggled
            || !TryComp<BlindableComponent>(args.User, out var blindable)
            || blindable.IsBlind)
        {
            return;
        }

        var protectionEv = new GetEyeProtectionEvent();
        RaiseLocalEvent(args.User, protectionEv);

        // Protection that equals or exceeds StatusEffectTime gives no progress; only a shortfall
        // reaches ProgressAll.
        if (req.StatusEffectTime <= protectionEv.Protection)
            return;

        ProgressAll(args.User, 1);
    }
}

/*
 * Rewards a thrower whose armed timer-trigger item hits the entity recorded as that timer's User.
 */
using Content.Shared.Throwing;
using Content.Shared.Trigger.Components;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class ReturnToSenderConditionSystem : AchievementConditionSystem<ReturnToSenderCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<TimerTriggerComponent, ThrowDoHitEvent>(OnThrowHit);
    }

    private void OnThrowHit(Entity<TimerTriggerComponent> ent, ref ThrowDoHitEvent args)
    {
        // All four checks must hold: the timer is active, the target is its User, the throw has a
        // thrower, and that thrower is not the target, so self-hits give nothing.
        if (HasComp<ActiveTimerTriggerComponent>(ent)
            && ent.Comp.User==args.Target
            && args.Component.Thrower is { } thrower
            && thrower != args.Target)
            ProgressAll(thrower, 1);
    }
}

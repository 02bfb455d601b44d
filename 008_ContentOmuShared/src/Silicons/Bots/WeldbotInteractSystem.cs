/*
 * Lets a weldbot repair a repairable entity it activates, or damage it when the bot is emagged.
 * Activation starts a three-second do-after that breaks on movement and rejects duplicates. When
 * the do-after event comes back, OnWeld checks the target again and then applies repairs or the
 * negated damage amount. On the server a sparks effect is spawned for each do-after, stored under
 * its id in WeldingSparksComponent, and deleted when that do-after's event arrives.
 */
using System.Linq;
using Content.Velrivo.Maths.FixedPoint;
using Content.Velrivo.Shared.Silicon.Bots;
using Content.Shared.Damage;
using Content.Shared.DoAfter;
using Content.Shared.Emag.Components;
using Content.Shared.Interaction;
using Content.Shared.Repairable;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Network;
using Robust.Shared.Serialization;
using Content.Velrivo.Shared.Tools;

namespace Content.Omu.Shared.Silicons.Bots;

public sealed class WeldbotInteractSystem : EntitySystem
{
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly DamageableSystem _damageable = default!;
    [Dependency] private readonly SharedDoAfterSystem _doAfter = default!;
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly RepairableSystem _repairable = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<WeldbotComponent, UserActivateInWorldEvent>(OnInteract);
        SubscribeLocalEvent<WeldbotComponent, WeldbotWeldDoAfterEvent>(OnWeld);
    }

    private void OnInteract(Entity<WeldbotComponent> ent, ref UserActivateInWorldEvent args)
    {
        if (args.Handled)
            return;

        if (!CanWeld(ent, args.Target))
            return;

        // The do-after event is aimed at the user, so the WeldbotComponent subscription to
        // WeldbotWeldDoAfterEvent on that entity receives it.
        var doAfterArgs = new DoAfterArgs(EntityManager,
            args.User,
            TimeSpan.FromSeconds(3),
            new WeldbotWeldDoAfterEvent(),
            args.User,
            target: args.Target)
        {
            BlockDuplicate = true,
            BreakOnMove = true,
        };

        // Handled is set only after the do-after really starts, so a refused one, such as a
        // duplicate, leaves the interaction unhandled.
        if (!_doAfter.TryStartDoAfter(doAfterArgs, out var doAfterId))
            return;

        args.Handled = true;

        // Spawn a welding sparks effect.
        if (_net.IsServer && TryComp<WeldingSparksComponent>(ent, out var sparks))
        {
            var sparkEnt = Spawn(sparks.EffectProto, Transform(args.Target).Coordinates);
            // The do-after id is the key OnWeld uses to find and delete this effect.
            sparks.SpawnedEffects[doAfterId.Value] = sparkEnt;
        }
    }

    private void OnWeld(Entity<WeldbotComponent> ent, ref WeldbotWeldDoAfterEvent args)
    {
        // Remove the welding sparks effect.
        if (_net.IsServer &&
            TryComp<WeldingSparksComponent>(ent, out var sparks) &&
            sparks.SpawnedEffects.Remove(args.DoAfter.Id, out var sparkEnt))
        {
            // This cleanup runs before the cancel check, so the sparks from an interrupted weld
            // are removed as well.
            QueueDel(sparkEnt);
        }

        // The target is checked again because its damage may have changed during the wait; if it
        // no longer qualifies, nothing is applied.
        if (args.Cancelled ||
            args.Handled ||
            args.Target is not { } target ||
            !CanWeld(ent, target) ||
            !TryComp<RepairableComponent>(target, out var repairable))
            return;

        args.Handled = true;

        // Emagged bots deal damage instead of healing.
        if (HasComp<EmaggedComponent>(ent))
        {
            // The bot's DamageAmount is applied with its sign flipped, and the bot is passed as
            // the origin.
            _damageable.TryChangeDamage(target,
                -ent.Comp.DamageAmount,
                true,
                false,
                null,
                ent,
                false);
        }
        else
        {
            _repairable.ApplyRepairs((target, repairable), ent);
        }

        if (_net.IsServer)
            _audio.PlayPvs(ent.Comp.WeldSound, target);
    }

    private bool CanWeld(Entity<WeldbotComponent> ent, EntityUid target)
    {
        // The target must be repairable and damageable. An emagged bot accepts any such target.
        // Otherwise at least one damage type listed in DamageAmount must be above zero on the
        // target, and types the target lacks count as zero. For example, if DamageAmount lists
        // Heat and Blunt and the target has 0 Heat and 5 Blunt, welding is allowed; with both at 0
        // it is not.
        return HasComp<RepairableComponent>(target) &&
               TryComp<DamageableComponent>(target, out var damage) &&
               (HasComp<EmaggedComponent>(ent) ||
                ent.Comp.DamageAmount.DamageDict.Keys.Any(key =>
                    damage.Damage.DamageDict.GetValueOrDefault(key) > FixedPoint2.Zero));
    }
}

[Serializable, NetSerializable]
public sealed partial class WeldbotWeldDoAfterEvent : SimpleDoAfterEvent
{
}

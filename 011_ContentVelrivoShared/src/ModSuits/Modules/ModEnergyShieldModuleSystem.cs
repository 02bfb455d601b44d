/*
 * Gives a suit module a pool of charges, each of which fully absorbs one damaging hit from another
 * source, and regains charges over time. Update adds one charge whenever NextCharge has passed. A
 * block spends a charge, pushes NextCharge back by RechargeDelay and draws BlockPower from the
 * suit.
 */
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.Damage;
using Content.Shared.Damage.Systems;
using Content.Shared.Examine;
using Content.Shared.Popups;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Network;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed class ModEnergyShieldModuleSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        var time = _timing.CurTime;
        var query = EntityQueryEnumerator<ModEnergyShieldModuleComponent>();

        while (query.MoveNext(out var uid, out var comp))
        {
            // At most one charge is added per tick per module, and full modules are skipped.
            // Example: with ChargeIncrement 2s and NextCharge reached at 10s, one charge is added
            // and the next is due at 12s.
            if (comp.Charges >= comp.MaxCharges
                || time < comp.NextCharge)
                continue;

            comp.Charges++;
            comp.NextCharge = time + comp.ChargeIncrement;

            Dirty(uid, comp);
        }
    }

    [SubscribeLocalEvent]
    private void OnDamageModify(Entity<ModEnergyShieldModuleComponent> ent, ref DamageModifyEvent args)
    {
        // Self-inflicted hits, hits with no origin, and zero or negative damage pass through and
        // keep the charge; the module must also be installed in a suit.
        if (ent.Comp.Charges <= 0
            || args.Origin is not {} origin
            || origin == args.Target
            || args.Damage.GetTotal() <= 0
            || !_modSuit.TryGetModuleSuit(ent, out var suit))
            return;

        // An empty specifier replaces the whole hit, so none of it reaches the target.
        args.Damage = new DamageSpecifier();

        ent.Comp.Charges--;
        // Example: a block at 10s with RechargeDelay 5s means no charge returns before 15s, then
        // one per ChargeIncrement after that.
        ent.Comp.NextCharge = _timing.CurTime + ent.Comp.RechargeDelay;
        Dirty(ent);

        _modSuit.TryUseCharge(suit, ent.Comp.BlockPower);

        // Sound and popup come only from the server, whose PVS playback and entity popup reach
        // nearby clients.
        if (_net.IsClient)
            return;

        _audio.PlayPvs(ent.Comp.BlockSound, args.Target);
        _popup.PopupEntity(Loc.GetString("modsuit-energy-shield-block"), args.Target, PopupType.Medium);
    }

    [SubscribeLocalEvent]
    private void OnExamined(Entity<ModEnergyShieldModuleComponent> ent, ref ExaminedEvent args)
    {
        // Shows the current and maximum charges.
        args.PushMarkup(Loc.GetString("modsuit-energy-shield-examine",
            ("charges", ent.Comp.Charges),
            ("max", ent.Comp.MaxCharges)));
    }
}

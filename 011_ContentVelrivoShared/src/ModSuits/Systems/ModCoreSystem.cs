/*
 * Relays power and EMP events raised on a suit core to the suit that holds it, and lets a
 * refuelable core be recharged by using fuel items on it. The four relay handlers all go through
 * RelayToSuit, which forwards only when the core sits in a container whose owner has
 * ModSuitComponent. Refueling checks the fuel whitelist, finds the battery on the core or in its
 * slot, and uses only as many fuel units as the missing charge calls for.
 */
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Shared.Emp;
using Content.Shared.Interaction;
using Content.Shared.Popups;
using Content.Shared.Power;
using Content.Shared.Power.EntitySystems;
using Content.Shared.PowerCell;
using Content.Shared.PowerCell.Components;
using Content.Shared.Stacks;
using Content.Shared.Whitelist;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Containers;

namespace Content.Velrivo.Shared.ModSuits.Systems;

public sealed class ModCoreSystem : EntitySystem
{
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;
    [Dependency] private readonly PowerCellSystem _powerCell = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedBatterySystem _battery = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly SharedStackSystem _stack = default!;

    public override void AutoSubscriptions()
    {
        base.AutoSubscriptions();

        SubscribeLocalEvent<ModCoreComponent, RefreshChargeRateEvent>(OnRefreshChargeRate);
        SubscribeLocalEvent<ModCoreComponent, BatteryStateChangedEvent>(OnBatteryStateChanged);
        SubscribeLocalEvent<ModCoreComponent, PowerCellChangedEvent>(OnPowerCellChanged);
        SubscribeLocalEvent<ModCoreComponent, EmpAttemptEvent>(OnEmpAttempt);
        SubscribeLocalEvent<ModCoreRefuelableComponent, InteractUsingEvent>(OnRefuel);
    }

    private void OnRefreshChargeRate(Entity<ModCoreComponent> ent, ref RefreshChargeRateEvent args)
    {
        RelayToSuit(ent, ref args);
    }

    private void OnBatteryStateChanged(Entity<ModCoreComponent> ent, ref BatteryStateChangedEvent args)
    {
        RelayToSuit(ent, ref args);
    }

    private void OnPowerCellChanged(Entity<ModCoreComponent> ent, ref PowerCellChangedEvent args)
    {
        RelayToSuit(ent, ref args);
    }

    private void OnEmpAttempt(Entity<ModCoreComponent> ent, ref EmpAttemptEvent args)
    {
        RelayToSuit(ent, ref args);
    }

    /// <summary>
    /// Raises the same event by ref on the suit, so whatever the suit's handlers write into it is
    /// seen by whoever raised it on the core. A core that is loose or in a non-suit container does
    /// nothing here.
    /// </summary>
    private void RelayToSuit<T>(Entity<ModCoreComponent> ent, ref T args)
    {
        if (!_container.TryGetContainingContainer(ent.Owner, out var container))
            return;

        if (!HasComp<ModSuitComponent>(container.Owner))
            return;

        RaiseLocalEvent(container.Owner, ref args);
    }

    private void OnRefuel(Entity<ModCoreRefuelableComponent> ent, ref InteractUsingEvent args)
    {
        if (args.Handled || !_whitelist.IsValid(ent.Comp.Fuel, args.Used))
            return;

        // Set once the item passes the whitelist, even if no battery turns up below, so later
        // handlers that check Handled skip this interaction.
        args.Handled = true;

        if (!_powerCell.TryGetBatteryFromEntityOrSlot(ent.Owner, out var battery))
            return;

        var need = battery.Value.Comp.MaxCharge - _battery.GetCharge(battery.Value.AsNullable());
        if (need <= 0)
        {
            _popup.PopupClient(Loc.GetString("modsuit-core-full"), args.Target, args.User);
            return;
        }

        // Worked example: MaxCharge 1000, charge 250 and ChargePerFuel 200 give need 750, and
        // 750/200 = 3.75 rounds up to 4 units.
        var fuelNeeded = Math.Max(1, (int)MathF.Ceiling(need / ent.Comp.ChargePerFuel));
        var used = 1;

        if (TryComp<StackComponent>(args.Used, out var stack))
        {
            // The stack only gives what it holds: with 2 in the stack and 4 needed, used is 2 and
            // the count drops to 0. An item that is not a stack counts as a single unit and is
            // deleted.
            used = Math.Min(fuelNeeded, stack.Count);
            _stack.SetCount((args.Used, stack), stack.Count - used);
        }
        else
        {
            PredictedQueueDel(args.Used);
        }

        // Adds units times ChargePerFuel, so rounding up can add more than the need; the example
        // adds 800 for a need of 750.
        _battery.ChangeCharge(battery.Value.AsNullable(), used * ent.Comp.ChargePerFuel);
        _audio.PlayPredicted(ent.Comp.RefuelSound, args.Target, args.User);
        _popup.PopupClient(Loc.GetString("modsuit-core-refueled"), args.Target, args.User);
    }
}

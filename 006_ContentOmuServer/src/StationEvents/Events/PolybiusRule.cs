/*
 * Puts a Polybius arcade on a random station, either through a free, pre-approved cargo order or
 * by replacing an existing arcade there. Started rolls DeliveryChance to choose which of the two
 * methods to try first. Delivery first tries the station's order consoles and then the cargo
 * system's add-and-approve path, and announces a success at matching consoles and with one radio
 * broadcast. When a Polybius arcade is taken apart, the rule puts a new one back, either in place
 * of another arcade or next to a vending machine.
 */
using System.Linq;
using Content.Omu.Server.Arcade;
using Content.Omu.Server.StationEvents.Components;
using Content.Server.Arcade.BlockGame;
using Content.Server.Arcade.SpaceVillain;
using Content.Server.Cargo.Components;
using Content.Server.Cargo.Systems;
using Content.Server.Construction;
using Content.Server.GameTicking.Rules;
using Content.Server.Popups;
using Content.Server.Radio.EntitySystems;
using Content.Server.StationEvents.Events;
using Content.Shared.Cargo;
using Content.Shared.Cargo.Components;
using Content.Shared.Cargo.Prototypes;
using Content.Shared.Doors.Components;
using Content.Shared.GameTicking.Components;
using Content.Shared.Maps;
using Content.Shared.Physics;
using Content.Shared.Popups;
using Content.Shared.Station.Components;
using Content.Shared.StationEvents.Components;
using Content.Shared.VendingMachines;
using Robust.Shared.Map;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;

namespace Content.Omu.Server.StationEvents.Events;

/// <summary>
/// Adds a Polybius arcade through a real station cargo approval, with a fallback station spot.
/// </summary>
public sealed class PolybiusRule : StationEventSystem<PolybiusRuleComponent>
{
    [Dependency] private readonly CargoSystem _cargo = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly RadioSystem _radio = default!;
    [Dependency] private readonly TurfSystem _turf = default!;

    /// <summary>
    /// Each anchored vending machine on the station is tested on all four sides, and every side
    /// that passes adds one candidate spot.
    /// </summary>
    private static readonly Direction[] VendingMachineSides =
    {
        Direction.North,
        Direction.East,
        Direction.South,
        Direction.West,
    };

    public override void Initialize()
    {
        base.Initialize();

        // Hooks deconstruction of a Polybius arcade so the machine comes back elsewhere on the
        // station.
        SubscribeLocalEvent<PolybiusArcadeComponent, ConstructionChangeEntityEvent>(OnArcadeTakenApart);
    }

    protected override void Started(
        EntityUid uid,
        PolybiusRuleComponent comp,
        GameRuleComponent gameRule,
        GameRuleStartedEvent args)
    {
        base.Started(uid, comp, gameRule, args);

        if (!TryGetRandomStation(out var station))
            return;

        // Trace: if the roll succeeds and delivery works, stop. If the roll succeeds but delivery
        // fails, try a swap and stop either way, with no second delivery attempt. If the roll
        // fails, try a swap first, and deliver only when the station has no usable arcade.
        var deliver = RobustRandom.Prob(comp.DeliveryChance);
        if (deliver && TryDeliver(station.Value, comp))
            return;

        if (TrySwapArcade(station.Value, comp.Prototype) || deliver)
            return;

        TryDeliver(station.Value, comp);
    }

    private bool TryDeliver(EntityUid station, PolybiusRuleComponent comp)
    {
        // Without both the order database and the station data, nothing is ordered and the caller
        // falls back to a swap.
        if (!TryComp<StationCargoOrderDatabaseComponent>(station, out var stationDatabase) ||
            !TryComp<StationDataComponent>(station, out var stationData))
        {
            return false;
        }

        var product = Loc.GetString(comp.Product);
        var approver = Loc.GetString(comp.Approver);
        var requester = Loc.GetString(comp.Requester);
        var reason = Loc.GetString(comp.Reason);
        var id = CargoSystem.GenerateOrderId(stationDatabase);
        // The order uses the rule's prototype, localized strings and account, with numeric
        // arguments 0 and 1; the broadcast below also reports an amount of 1.
        var order = new CargoOrderData(
            id,
            comp.Prototype,
            product,
            0,
            1,
            requester,
            reason,
            comp.Account);
        // The order is marked approved before it is handed to any console.
        order.SetApproverData(approver, requester);
        order.Approved = true;

        // The order console path is tried first. Only if no console handles the order does the
        // cargo system add and approve it. If both fail, the order is removed from the account and
        // the method reports failure, so no announcement is made.
        if (!TrySendToTelepad((station, stationData), order) &&
            !_cargo.AddAndApproveOrder(
                station,
                comp.Prototype,
                product,
                0,
                1,
                requester,
                reason,
                approver,
                stationDatabase,
                comp.Account,
                (station, stationData)))
        {
            _cargo.RemoveOrder(station, comp.Account, stationDatabase.NumOrdersCreated, stationDatabase);
            return false;
        }

        AnnounceApproval(station, comp, product, approver);
        return true;
    }

    private bool TrySendToTelepad(Entity<StationDataComponent> station, CargoOrderData order)
    {
        var query = EntityQueryEnumerator<CargoOrderConsoleComponent, TransformComponent>();
        while (query.MoveNext(out var uid, out var comp, out var xform))
        {
            // Consoles on other stations are skipped. The first console whose event comes back
            // Handled ends the search.
            if (StationSystem.GetOwningStation(uid, xform) != station.Owner)
                continue;

            var ev = new FulfillCargoOrderEvent(station, order, (uid, comp));
            RaiseLocalEvent(ref ev);
            if (ev.Handled)
                return true;
        }

        return false;
    }

    private void AnnounceApproval(EntityUid station, PolybiusRuleComponent comp, string product, string approver)
    {
        var popup = Loc.GetString(comp.Popup, ("approver", approver));
        EntityUid? source = null;
        var query = EntityQueryEnumerator<CargoOrderConsoleComponent, TransformComponent>();
        while (query.MoveNext(out var uid, out var console, out var xform))
        {
            // Only consoles on the rule's account, anchored and on this station, get the sound and
            // popup. The first of these also becomes the sender of the radio message.
            if (console.Account != comp.Account)
                continue;

            if (!xform.Anchored || StationSystem.GetOwningStation(uid, xform) != station)
                continue;

            Audio.PlayPvs(comp.ApprovalSound, uid);
            _popup.PopupEntity(popup, uid, PopupType.Medium);
            source ??= uid;
        }

        // With no matching console there is no radio broadcast either.
        if (source is not { } radioSource)
            return;

        var broadcast = Loc.GetString(
            "cargo-console-unlock-approved-order-broadcast",
            ("productName", product),
            ("orderAmount", 1),
            ("approver", approver),
            ("cost", Loc.GetString(comp.Cost)));
        // The broadcast goes out on the radio channel named by the account's prototype.
        var channel = PrototypeManager.Index<CargoAccountPrototype>(comp.Account).RadioChannel;
        _radio.SendRadioMessage(radioSource, broadcast, channel, radioSource);
    }

    private void OnArcadeTakenApart(Entity<PolybiusArcadeComponent> ent, ref ConstructionChangeEntityEvent args)
    {
        var xform = Transform(ent);
        // An arcade with no owning station or no prototype is simply taken apart, with no respawn.
        if (StationSystem.GetOwningStation(ent, xform) is not { } station ||
            MetaData(ent).EntityPrototype is not { } prototype)
        {
            return;
        }

        // Swapping out another arcade is preferred. A spot beside a vending machine is used only
        // when the station has no usable arcade.
        if (!TrySwapArcade(station, prototype.ID) &&
            !TrySpawnBesideVendingMachine(station, prototype.ID))
        {
            return;
        }

        // The construction result is deleted only after a replacement has spawned, and the new
        // arcade stands in for the dismantled one.
        QueueDel(args.New);
        _popup.PopupCoordinates(Loc.GetString(ent.Comp.RespawnPopup), xform.Coordinates, PopupType.Medium);
    }

    private bool TrySpawnBesideVendingMachine(EntityUid station, EntProtoId prototype)
    {
        var options = new List<(EntityCoordinates Coordinates, Angle Rotation)>();
        var query = EntityQueryEnumerator<VendingMachineComponent, TransformComponent>();
        while (query.MoveNext(out var uid, out _, out var xform))
        {
            if (!xform.Anchored || StationSystem.GetOwningStation(uid, xform) != station)
                continue;

            foreach (var direction in VendingMachineSides)
            {
                // Each candidate is one tile away in the given direction. It is rejected if it has
                // no tile, is space, is subfloor, is blocked for the checked collision groups, or
                // holds a door.
                var coordinates = xform.Coordinates.Offset(direction.ToVec());
                if (!_turf.TryGetTileRef(coordinates, out var tile) ||
                    _turf.IsSpace(tile.Value) ||
                    _turf.GetContentTileDefinition(tile.Value).IsSubFloor ||
                    _turf.IsTileBlocked(tile.Value, CollisionGroup.MobMask | (CollisionGroup) (1 << 9)) ||
                    _turf.GetEntitiesInTile(coordinates).Any(HasComp<DoorComponent>))
                {
                    continue;
                }

                // The new arcade takes the vending machine's local rotation.
                options.Add((coordinates, xform.LocalRotation));
            }
        }

        if (options.Count == 0)
            return false;

        // One valid spot is chosen at random, so machines with more open sides are more likely to
        // be picked.
        var (spot, rotation) = RobustRandom.Pick(options);
        SpawnAttachedTo(prototype, spot, rotation: rotation);
        return true;
    }

    private bool TrySwapArcade(EntityUid station, EntProtoId prototype)
    {
        var arcades = new List<EntityUid>();
        // Both arcade kinds go into one list, so a single random pick is uniform across all of
        // them.
        AddStationArcades<BlockGameArcadeComponent>(station, arcades);
        AddStationArcades<SpaceVillainArcadeComponent>(station, arcades);
        if (arcades.Count == 0)
            return false;

        var arcade = RobustRandom.Pick(arcades);
        var xform = Transform(arcade);
        var coordinates = xform.Coordinates;
        var rotation = xform.LocalRotation;
        // Position and rotation are read before the old arcade is deleted, so the replacement
        // takes its exact place and facing.
        Del(arcade);
        SpawnAttachedTo(prototype, coordinates, rotation: rotation);
        return true;
    }

    private void AddStationArcades<T>(EntityUid station, List<EntityUid> arcades)
        where T : IComponent
    {
        var query = EntityQueryEnumerator<T, TransformComponent>();
        while (query.MoveNext(out var uid, out _, out var xform))
        {
            if (StationSystem.GetOwningStation(uid, xform) != station)
                continue;

            // Arcades with no tile found under them, or standing on subfloor, are left out.
            if (_turf.TryGetTileRef(xform.Coordinates, out var tile) &&
                !_turf.GetContentTileDefinition(tile.Value).IsSubFloor)
            {
                arcades.Add(uid);
            }
        }
    }
}

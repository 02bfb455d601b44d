/*
 * Maintains a mining suit's ash coat, handles the magnet module's throw action and drops candela
 * beacons behind a moving wearer. Each server tick, the ash coat gains or loses layers from the
 * tile the wearer steps onto and from ash weather. The layer count then scales incoming damage and
 * explosion damage, and slows the wearer only while the coat is full. The magnet either launches
 * the body the wearer is pulling or throws a nearby loose body toward the wearer, marking it so it
 * can be pulled when it lands. The candela update takes beacons from the suit's storage, anchors
 * them at set spacing and turns them on.
 */
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.Damage.Systems;
using Content.Shared.Explosion;
using Content.Shared.Item.ItemToggle;
using Content.Shared.Movement.Pulling.Components;
using Content.Shared.Movement.Pulling.Systems;
using Content.Shared.Movement.Systems;
using Content.Shared.Popups;
using Content.Shared.Storage;
using Content.Shared.Throwing;
using Content.Shared.Weather;
using Content.Shared.Whitelist;
using Robust.Shared.Analyzers;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Physics.Components;
using Robust.Shared.Timing;
using Content.Shared.Damage;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Behaviour for the mining modsuit modules plus the mining loader's
/// ash coat: layers of ash that build up on the suit, the magnet and the
/// candela beacon dropper. Periodic updates only run on the server.
/// </summary>
public sealed class ModLoaderMiningModuleSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly ITileDefinitionManager _tileDefs = default!;
    [Dependency] private readonly EntityLookupSystem _lookup = default!;
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;
    [Dependency] private readonly ItemToggleSystem _itemToggle = default!;
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly MovementSpeedModifierSystem _movementSpeed = default!;
    [Dependency] private readonly PullingSystem _pulling = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedMapSystem _map = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;
    [Dependency] private readonly SharedWeatherSystem _weather = default!;
    [Dependency] private readonly ThrowingSystem _throwing = default!;
    [Dependency] private readonly EntityQuery<MapGridComponent> _gridQuery = default!;
    [Dependency] private readonly EntityQuery<WeatherComponent> _weatherQuery = default!;

    /// <summary>
    /// Reused by each FindMagnetTarget call and cleared before every lookup, so candidates from an
    /// earlier call never carry over.
    /// </summary>
    private readonly HashSet<Entity<PhysicsComponent>> _magnetCandidates = new();

    /// <summary>
    /// Distance from the wearer at which a magnetized body is dropped.
    /// </summary>
    private const float MagnetDropOffset = 1f;

    /// <summary>
    /// Once a thrown body stops, it is handed to the wearer as a pull only if it lies within this
    /// distance of them.
    /// </summary>
    private const float MagnetPullRange = 1.5f;

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        if (_net.IsClient)
            return;

        UpdateAsh(frameTime);
        UpdateCandela();
    }

    #region Ash plate

    [SubscribeLocalEvent]
    private void OnAshDamageModify(Entity<ModAshCoatComponent> ent,
        ref DamageModifyEvent args)
    {
        // With no layers or no configured reductions, the damage passes through unchanged.
        if (ent.Comp.Layers <= 0 || ent.Comp.LayerReductions.Count == 0)
            return;

        var adjusted = new DamageModifierSet();
        foreach (var (type, reduction) in ent.Comp.LayerReductions)
        {
            // Each layer subtracts the per-type reduction, floored at zero: a reduction of 0.1
            // with 3 layers gives 0.7, and with 12 layers gives 0 rather than a negative
            // multiplier.
            adjusted.Coefficients[type] =
                MathF.Max(0f, 1f - reduction * ent.Comp.Layers);
        }

        args.Damage = DamageSpecifier.ApplyModifierSet(args.Damage, adjusted);
    }

    [SubscribeLocalEvent]
    private void OnAshExplosionResistance(Entity<ModAshCoatComponent> ent,
        ref GetExplosionResistanceEvent args)
    {
        // Multiplies into the existing coefficient, so it stacks with other resistances: 0.05 per
        // layer at 4 layers scales explosion damage by 0.8.
        args.DamageCoefficient *=
            MathF.Max(0f, 1f - ent.Comp.LayerExplosionCoefficient * ent.Comp.Layers);
    }

    [SubscribeLocalEvent]
    private void OnAshRefreshSpeed(Entity<ModAshCoatComponent> ent,
        ref RefreshMovementSpeedModifiersEvent args)
    {
        // A coat that is shutting down no longer slows the wearer.
        if (ent.Comp.LifeStage > ComponentLifeStage.Running)
            return;

        // A partly built coat gives no slowdown; the modifier applies only at MaxLayers.
        if (ent.Comp.Layers >= ent.Comp.MaxLayers)
            args.ModifySpeed(ent.Comp.FullSpeedModifier, ent.Comp.FullSpeedModifier);
    }

    [SubscribeLocalEvent]
    private void OnAshShutdown(Entity<ModAshCoatComponent> ent, ref ComponentShutdown args)
    {
        // The slowdown existed only at full coat, so a refresh is needed only then; the lifestage
        // check in OnAshRefreshSpeed makes that refresh drop the modifier.
        if (TerminatingOrDeleted(ent) || ent.Comp.Layers < ent.Comp.MaxLayers)
            return;

        _movementSpeed.RefreshMovementSpeedModifiers(ent);
    }

    private void UpdateAsh(float frameTime)
    {
        var now = _timing.CurTime;
        var query = EntityQueryEnumerator<ModAshCoatComponent, TransformComponent>();

        while (query.MoveNext(out var uid, out var coat, out var xform))
        {
            // Skips wearers that are not directly parented to a grid, such as those inside a
            // container or floating off-grid.
            if (xform.GridUid is not { } gridUid || xform.ParentUid != gridUid)
                continue;

            if (!_gridQuery.TryComp(gridUid, out var grid))
                continue;

            var tile = _map.GetTileRef(gridUid, grid, xform.Coordinates);

            // New tile since the last check? Classify it.
            var step = 0;
            // The first tile ever seen is only recorded, so the coat's first check never counts as
            // a step. Empty tiles update the position but are not classified.
            if (coat.LastGrid != gridUid || coat.LastTile != tile.GridIndices)
            {
                var firstTile = coat.LastTile == null;
                coat.LastGrid = gridUid;
                coat.LastTile = tile.GridIndices;
                if (!firstTile && !tile.Tile.IsEmpty)
                    step = ClassifyTile(coat, _tileDefs[tile.Tile.TypeId].ID);
            }

            // Weather is checked when the step did not add a layer, so ash weather can turn a
            // shedding step into a gain. The timer advances only when weather applies, which
            // allows at most one weather layer per WeatherInterval.
            if (step <= 0 && now >= coat.NextWeatherLayer &&
                InAccretionWeather(coat, xform, (gridUid, grid), tile))
            {
                coat.NextWeatherLayer = now + coat.WeatherInterval;
                step = 1;
            }

            if (step != 0)
                SetLayers((uid, coat), coat.Layers + step);
        }
    }

    /// <summary>
    /// -1 = sheds a layer, 0 = keeps the current coat,
    /// 1 = deposits a layer.
    /// </summary>
    private int ClassifyTile(ModAshCoatComponent coat, string tileId)
    {
        // Keep prefixes are tested first, so a tile matching both a keep and an accretion prefix
        // keeps the coat. A tile matching neither sheds a layer.
        foreach (var prefix in coat.KeepTilePrefixes)
        {
            if (tileId.StartsWith(prefix, StringComparison.Ordinal))
                return 0;
        }

        foreach (var prefix in coat.AccretionTilePrefixes)
        {
            if (tileId.StartsWith(prefix, StringComparison.Ordinal))
                return 1;
        }

        return -1;
    }

    private bool InAccretionWeather(ModAshCoatComponent coat, TransformComponent xform,
        Entity<MapGridComponent> grid, TileRef tile)
    {
        // Weather is read from the map entity; an empty accretion list or a map without weather
        // never adds layers.
        if (coat.AccretionWeather.Count == 0 || !_weatherQuery.TryComp(xform.MapUid, out var weathers))
            return false;

        var inAsh = false;
        foreach (var state in coat.AccretionWeather)
        {
            if (weathers.Weather.TryGetValue(state, out var weather) &&
                weather.State == WeatherState.Running)
            {
                inAsh = true;
                break;
            }
        }

        var weatherReachesTile = false;
        if (inAsh)
        {
            // Only counts if the weather actually reaches this tile.
            weatherReachesTile = _weather.CanWeatherAffect(grid, grid.Comp, tile);
        }

        return inAsh && weatherReachesTile;
    }

    private void SetLayers(Entity<ModAshCoatComponent> ent, int layers)
    {
        // Clamping plus the equality check means a full coat that steps onto another ash tile
        // changes nothing and does not repeat the popup: at max 5, 5 + 1 clamps to 5.
        layers = Math.Clamp(layers, 0, ent.Comp.MaxLayers);
        var old = ent.Comp.Layers;
        if (old == layers)
            return;

        ent.Comp.Layers = layers;
        Dirty(ent, ent.Comp);

        var max = ent.Comp.MaxLayers;
        // The speed modifier depends only on being full, so a refresh is needed only when the
        // count reaches or leaves MaxLayers.
        if (layers == max || old == max)
            _movementSpeed.RefreshMovementSpeedModifiers(ent.Owner);

        if (layers == max)
        {
            _popup.PopupEntity(Loc.GetString("modsuit-ash-full"), ent.Owner, ent.Owner);
            _audio.PlayPvs(ent.Comp.FullSound, ent.Owner);
        }
        else if (layers == 0)
        {
            _popup.PopupEntity(Loc.GetString("modsuit-ash-empty"), ent.Owner, ent.Owner);
        }
    }

    #endregion

    #region Magnet

    [SubscribeLocalEvent]
    private void OnMagnetAction(Entity<ModMagnetModuleComponent> ent, ref ModMagnetActionEvent args)
    {
        if (args.Handled)
            return;

        var user = args.Performer;
        var target = _transform.ToMapCoordinates(args.Target);

        // Launch whatever whitelisted thing the wearer is pulling toward the
        // target; otherwise drag the nearest loose body near the target back
        // to the wearer.
        if (TryComp(user, out PullerComponent? puller) &&
            puller.Pulling is { } pulling &&
            _whitelist.IsWhitelistPass(ent.Comp.Whitelist, pulling))
        {
            // If the module cannot be used, the event stays unhandled and nothing is released or
            // thrown.
            if (!_modSuit.TryStartModuleUse(ent.Owner, user))
                return;

            args.Handled = true;
            // The pull is released before the throw.
            if (TryComp(pulling, out PullableComponent? pullable))
                _pulling.TryStopPull(pulling, pullable, user);

            var pulledPosition = _transform.GetMapCoordinates(pulling).Position;
            var direction = target.Position - pulledPosition;
            // The launch vector keeps its direction but is capped at LaunchRange: a target 10
            // units away with a range of 4 yields a 4-unit throw.
            if (direction.Length() > ent.Comp.LaunchRange)
                direction = direction.Normalized() * ent.Comp.LaunchRange;

            _audio.PlayPredicted(ent.Comp.Sound, pulling, user);
            _throwing.TryThrow(pulling, direction, ent.Comp.LaunchSpeed, user, 0f);
            return;
        }

        // With no valid body near the target, only a popup is shown; the module is not used and
        // the event stays unhandled.
        if (FindMagnetTarget(ent, user, target) is not { } toPull)
        {
            _popup.PopupClient(Loc.GetString("modsuit-magnet-invalid"), user, user);
            return;
        }

        if (!_modSuit.TryStartModuleUse(ent.Owner, user))
            return;

        args.Handled = true;

        var origin = _transform.GetMapCoordinates(user).Position;
        var start = _transform.GetMapCoordinates(toPull).Position;

        // Stop the pull a tile short of the wearer.
        var delta = start - origin;
        // With the wearer at (0,0) and the body at (5,0), the drop point is (1,0) and the throw
        // vector is (-4,0). A body already within one unit gets a zero vector.
        var dropPosition = delta.LengthSquared() > MagnetDropOffset * MagnetDropOffset
            ? origin + delta.Normalized() * MagnetDropOffset
            : start;

        // The marker stores the wearer so that OnMagnetizedStop knows whom to attach the landed
        // body to.
        var magnetized = EnsureComp<ModMagnetizedComponent>(toPull);
        magnetized.Puller = user;
        Dirty(toPull, magnetized);

        _audio.PlayPredicted(ent.Comp.Sound, toPull, user);
        _throwing.TryThrow(toPull, dropPosition - start, ent.Comp.PullSpeed, user, 0f);
    }

    /// <summary>
    /// Nearest unanchored, uncontained, whitelisted physics body within pick
    /// range of the target point, other than the user.
    /// </summary>
    private EntityUid? FindMagnetTarget(Entity<ModMagnetModuleComponent> ent, EntityUid user,
        MapCoordinates target)
    {
        var result = (EntityUid?) null;
        var nearest = float.MaxValue;

        _magnetCandidates.Clear();
        // Only dynamic bodies from an approximate range query are considered; the filters below
        // narrow them down.
        _lookup.GetEntitiesInRange(target, ent.Comp.PickRange, _magnetCandidates,
            LookupFlags.Approximate | LookupFlags.Dynamic);

        foreach (var candidate in _magnetCandidates)
        {
            if (candidate.Owner == user)
                continue;

            if (Transform(candidate).Anchored || _container.IsEntityInContainer(candidate.Owner))
                continue;

            if (!_whitelist.IsWhitelistPass(ent.Comp.Whitelist, candidate.Owner))
                continue;

            var distance =
                (_transform.GetMapCoordinates(candidate.Owner).Position - target.Position).LengthSquared();
            // Squared distances are compared, avoiding square roots. The strict comparison means
            // that on a tie the first candidate found is kept.
            if (distance >= nearest)
                continue;

            result = candidate.Owner;
            nearest = distance;
        }

        return result;
    }

    [SubscribeLocalEvent]
    private void OnMagnetizedStop(Entity<ModMagnetizedComponent> ent, ref StopThrowEvent args)
    {
        // The pull is attempted only if the wearer still exists and is within MagnetPullRange;
        // otherwise the body simply stays where it landed.
        if (ent.Comp.Puller is { } loader &&
            !TerminatingOrDeleted(loader) &&
            _transform.InRange(ent.Owner, loader, MagnetPullRange))
        {
            _pulling.TryStartPull(loader, ent.Owner);
        }

        // The marker is removed whether or not a pull started, so a later unrelated throw does not
        // trigger a pull.
        RemCompDeferred<ModMagnetizedComponent>(ent.Owner);
    }

    #endregion

    #region Candela

    [SubscribeLocalEvent]
    private void OnCandelaActivated(Entity<ModCandelaModuleComponent> ent, ref ModModuleActivatedEvent args)
    {
        // Clearing the last drop point makes the first update after activation place a beacon at
        // once, and re-arms the empty-storage warning.
        ent.Comp.LastBeacon = null;
        ent.Comp.WarnedEmpty = false;
    }

    private void UpdateCandela()
    {
        var query = EntityQueryEnumerator<ModCandelaModuleComponent, ModModuleComponent>();

        while (query.MoveNext(out var uid, out var candela, out var module))
        {
            if (!module.Active)
                continue;

            if (!_modSuit.TryGetModuleSuit(uid, out var suit) ||
                suit.Comp.Wearer is not { } user)
            {
                continue;
            }

            var xform = Transform(user);
            if (xform.GridUid is not { } gridUid || xform.ParentUid != gridUid)
                continue;

            var position = _transform.GetMapCoordinates(user, xform);
            // A beacon is skipped only when the last one is on the same map and closer than
            // Spacing; changing maps always allows a drop.
            if (candela.LastBeacon is { } last &&
                last.MapId == position.MapId &&
                (last.Position - position.Position).Length() < candela.Spacing)
            {
                continue;
            }

            if (FindBeacon(suit, candela) is not { } beacon)
            {
                // The empty warning is shown once, until a beacon is found again or the module is
                // reactivated.
                if (!candela.WarnedEmpty)
                {
                    candela.WarnedEmpty = true;
                    _popup.PopupEntity(Loc.GetString("modsuit-candela-empty"), user, user);
                }
                continue;
            }

            candela.WarnedEmpty = false;
            // Recording the position here starts the spacing measurement from this drop.
            candela.LastBeacon = position;

            // The beacon is taken out of storage, moved to the wearer's tile, anchored and
            // switched on, in that order.
            _container.TryRemoveFromContainer(beacon, true);
            _transform.SetCoordinates(beacon, xform.Coordinates);
            _transform.AnchorEntity(beacon);
            _itemToggle.TryActivate(beacon!);

            _audio.PlayPvs(candela.Sound, beacon);
        }
    }

    /// <summary>
    /// First whitelisted beacon found inside the suit's storage.
    /// </summary>
    private EntityUid? FindBeacon(Entity<ModSuitComponent> suit, ModCandelaModuleComponent candela)
    {
        if (!TryComp(suit, out StorageComponent? storage))
            return null;

        // Storage order decides which matching beacon is used; the first one that passes the
        // whitelist is returned.
        foreach (var stored in storage.Container.ContainedEntities)
        {
            if (_whitelist.IsWhitelistPass(candela.Whitelist, stored))
                return stored;
        }

        return null;
    }

    #endregion
}

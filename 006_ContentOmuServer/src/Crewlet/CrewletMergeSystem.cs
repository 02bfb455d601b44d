using System.Collections.Immutable;
using System.Linq;
using System.Numerics;
using Content.Omu.Shared.Crewlet;
using Content.Server.Anomaly;
using Content.Server.Anomaly.Components;
using Content.Server.Anomaly.Effects;
using Content.Server.Power.Components;
using Content.Server.Power.EntitySystems;
using Content.Server.Speech.Components;
using Content.Shared.Anomaly;
using Content.Shared.Anomaly.Components;
using Content.Shared.Anomaly.Effects.Components;
using Content.Shared.Damage;
using Content.Shared.Damage.Components;
using Content.Shared.Damage.Prototypes;
using Content.Shared.Examine;
using Content.Shared.GameTicking;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Content.Shared.NameModifier.Components;
using Content.Shared.NameModifier.EntitySystems;
using Content.Shared.Research.Components;
using Content.Shared.Speech;
using Content.Shared.Speech.Components;
using Robust.Server.GameStates;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Crewlet;

public sealed class CrewletMergeSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly IPrototypeManager _proto = default!;
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly AnomalySystem _anomaly = default!;
    [Dependency] private readonly CrewletSpawnWatchSystem _spawnWatch = default!;
    [Dependency] private readonly CrewletSystem _crewlet = default!;
    [Dependency] private readonly MetaDataSystem _metaData = default!;
    [Dependency] private readonly MobStateSystem _mobState = default!;
    [Dependency] private readonly NameModifierSystem _nameModifier = default!;
    [Dependency] private readonly PowerReceiverSystem _power = default!;
    [Dependency] private readonly PvsOverrideSystem _pvsOverride = default!;
    [Dependency] private readonly SharedPointLightSystem _pointLight = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedMapSystem _map = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;

    /// <summary>
    ///     Slack past an entry's maximum range within which a spawned mob still counts as the anomaly's.
    /// </summary>
    private const float SpawnRangeMargin = 1f;

    /// <summary>
    ///     Where merged crewlets are kept while their anomaly wears them. One shared, paused map,
    ///     created the first time a crewlet is merged into an anomaly.
    /// </summary>
    private EntityUid? _huskMap;

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<CrewletMergedAnomalyComponent, ExaminedEvent>(OnExamined);

        // Runs after EntityAnomalySystem so the mobs a pulse spawns already exist when the spawn
        // watch is read; the same holds for the other anomaly events below.
        SubscribeLocalEvent<CrewletMergedAnomalyComponent, AnomalyPulseEvent>(
            Stamp<AnomalyPulseEvent>,
            after: [typeof(EntityAnomalySystem)]);

        SubscribeLocalEvent<CrewletMergedAnomalyComponent, AnomalySupercriticalEvent>(
            Stamp<AnomalySupercriticalEvent>,
            after: [typeof(EntityAnomalySystem)]);
        // Shutdown stops the timer but still stamps whatever the shutdown itself spawned.
        SubscribeLocalEvent<CrewletMergedAnomalyComponent, AnomalyShutdownEvent>(
            OnAnomalyShutdown,
            after: [typeof(EntityAnomalySystem)]);

        SubscribeLocalEvent<CrewletMergedAnomalyComponent, AnomalyStabilityChangedEvent>(
            Stamp<AnomalyStabilityChangedEvent>,
            after: [typeof(EntityAnomalySystem)]);
        SubscribeLocalEvent<CrewletMergedAnomalyComponent, AnomalySeverityChangedEvent>(
            Stamp<AnomalySeverityChangedEvent>,
            after: [typeof(EntityAnomalySystem)]);

        SubscribeLocalEvent<CrewletDisguiseComponent, RefreshNameModifiersEvent>(OnRefreshName);

        SubscribeLocalEvent<CrewletDisguiseComponent, MobStateChangedEvent>(OnDisguisedStateChanged);
        SubscribeLocalEvent<CrewletDisguiseComponent, ComponentShutdown>(OnDisguiseShutdown);

        SubscribeLocalEvent<ResearchClientComponent, ResearchServerGetPointsPerSecondEvent>(OnGetPointsPerSecond);
        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
    }

    /// <summary>
    ///     Whether <paramref name="anomaly"/> is somewhere a crewlet could ever be anchored.
    /// </summary>
    public bool CanMerge(EntityUid anomaly)
    {
        // A disguise on a mob renames it and is dropped when it dies, so an anomaly that is itself
        // a mob is refused.
        if (TerminatingOrDeleted(anomaly)
            || HasComp<CrewletMergedAnomalyComponent>(anomaly)
            || !HasComp<AnomalyComponent>(anomaly)
            || HasComp<MobStateComponent>(anomaly))
        {
            return false;
        }

        // Only an anomaly that is there to produce mobs has anything to mimic.
        return TryComp<EntitySpawnAnomalyComponent>(anomaly, out var spawner) && PickMob(spawner) is not null;
    }

    /// <summary>
    ///     Moves a live <paramref name="crewlet"/> into <paramref name="anomaly"/>, which wears her as a
    ///     disguise.
    /// </summary>
    /// <returns>Whether the crewlet was merged.</returns>
    public bool TryMerge(Entity<CrewletComponent> crewlet, EntityUid anomaly)
    {
        // A crewlet with a husk component is already merged and cannot be merged twice.
        if (!CanMerge(anomaly)
            || !_mobState.IsAlive(crewlet)
            || HasComp<CrewletHuskComponent>(crewlet)) // already wearing one of these
        {
            return false;
        }

        _crewlet.SetOwner(crewlet, null);
        _crewlet.Wail(crewlet, Transform(anomaly).Coordinates);

        var husk = EnsureComp<CrewletHuskComponent>(crewlet);
        husk.DropAt = _transform.GetMapCoordinates(anomaly);
        // The anomaly is a user itself, so the husk is released only after the anomaly's disguise
        // and every mob's are gone.
        husk.Users.Add(anomaly);

        // On a paused map the crewlet is held frozen until released.
        _transform.SetCoordinates(crewlet, new EntityCoordinates(EnsureHuskMap(), Vector2.Zero));
        _pvsOverride.AddGlobalOverride(crewlet); // so the client can shadow it from any distance

        var merged = EnsureComp<CrewletMergedAnomalyComponent>(anomaly);
        // The cap is filled at once below, so the first timed spawn waits one full interval.
        merged.NextSpawn = _timing.CurTime + merged.SpawnInterval;

        var disguise = EnsureComp<CrewletDisguiseComponent>(anomaly);
        disguise.Husk = crewlet;
        Dirty(anomaly, disguise); // added on the server, so a client needs telling about it

        var light = _pointLight.EnsureLight(anomaly);
        _pointLight.SetColor(anomaly, merged.AuraColor, light);
        _pointLight.SetRadius(anomaly, merged.AuraRadius, light);

        _pointLight.SetEnergy(anomaly, merged.AuraEnergy, light);
        _anomaly.DoAnomalyPulse(anomaly);

        // Each call rechecks the cap and the grid, so fewer than SpawnCap mobs may appear here.
        for (var i = 0; i < merged.SpawnCap; i++)
            SpawnMob((anomaly, merged, disguise));

        return true;
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        var time = _timing.CurTime;
        var anomalies = EntityQueryEnumerator<CrewletMergedAnomalyComponent, CrewletDisguiseComponent>();
        while (anomalies.MoveNext(out var uid, out var merged, out var disguise))
        {
            if (merged.NextSpawn is not { } next || time < next)
                continue;

            // Advanced from the scheduled time, not from now, so a late tick does not push later
            // spawns back; a timer far behind catches up one spawn per tick.
            merged.NextSpawn = next + merged.SpawnInterval;
            SpawnMob((uid, merged, disguise));
        }

        // Taken into the scratch list before emptying, so a husk queued from within the release
        // below is not lost.
        if (_pendingRelease.Count == 0)
            return;

        // Release can queue further husks through component shutdowns; they land in _pendingRelease and
        // wait for the next update.
        _releasing.AddRange(_pendingRelease);
        _pendingRelease.Clear();
        foreach (var husk in _releasing)
        {
            Release(husk);
        }

        _releasing.Clear();
    }

    private void OnExamined(Entity<CrewletMergedAnomalyComponent> ent, ref ExaminedEvent args)
    {
        if (TryComp<CrewletDisguiseComponent>(ent, out var disguise)
            && TryComp<CrewletComponent>(disguise.Husk, out var crewlet))
        {
            args.PushMarkup(Loc.GetString(ent.Comp.ExamineText, ("name", crewlet.TemplateName)));
        }
    }

    private void OnAnomalyShutdown(Entity<CrewletMergedAnomalyComponent> ent, ref AnomalyShutdownEvent args)
    {
        ent.Comp.NextSpawn = null;
        Stamp<AnomalyShutdownEvent>(ent, ref args);
    }

    private void SpawnMob(Entity<CrewletMergedAnomalyComponent, CrewletDisguiseComponent> anomaly)
    {
        // Users holds the anomaly plus each disguised mob, so the cap allows SpawnCap mobs: with
        // SpawnCap 3, spawning goes on at 1, 2 and 3 users and stops at 4. A mob that dies leaves
        // Users and frees its slot. Stamp adds users without this check.
        if (anomaly.Comp2.Husk is not { } husk
            || !TryComp<CrewletHuskComponent>(husk, out var huskComp)
            || huskComp.Users.Count > anomaly.Comp1.SpawnCap
            || !TryComp<EntitySpawnAnomalyComponent>(anomaly, out var spawner)
            || !TryComp<MapGridComponent>(Transform(anomaly).GridUid, out var grid)
            || PickMob(spawner) is not { Settings: var settings, Id: var proto })
        {
            return;
        }

        var points = _anomaly.GetSpawningPoints(anomaly.Owner, SpawnRangeMargin, SpawnRangeMargin, settings);
        // No free point means no mob this time; the timer has already moved on.
        if (points is not { Count: > 0 })
            return;

        var mob = Spawn(proto, _map.ToCenterCoordinates(_random.Pick(points), grid));
        Disguise(mob, anomaly.Comp1, anomaly.Comp2, husk, huskComp);
    }

    /// <summary>
    ///     Picks at random one mob prototype the anomaly could spawn, along with the settings it is
    ///     spawned under.
    /// </summary>
    private (AnomalySpawnSettings Settings, EntProtoId Id)? PickMob(EntitySpawnAnomalyComponent spawner)
    {
        _mobSpawns.Clear();
        foreach (var entry in spawner.Entries)
        {
            foreach (var id in entry.Spawns)
            {
                // Only prototypes with a mob state count; other things an entry spawns are
                // skipped.
                if (_proto.Index(id).TryGetComponent<MobStateComponent>(out _, Factory))
                    _mobSpawns.Add((entry.Settings, id));
            }
        }

        // A null here makes CanMerge refuse the anomaly.
        if (_mobSpawns.Count == 0)
            return null;

        var pick = _random.Pick(_mobSpawns);
        // Cleared after picking so the shared scratch list never carries entries into the next
        // call.
        _mobSpawns.Clear();
        return pick;
    }

    private void Disguise(EntityUid uid,
        CrewletMergedAnomalyComponent merged,
        CrewletDisguiseComponent source,
        EntityUid husk,
        CrewletHuskComponent huskComp)
    {
        var disguise = EnsureComp<CrewletDisguiseComponent>(uid);
        disguise.Husk = husk;
        disguise.Color = source.Color;
        Dirty(uid, disguise);

        huskComp.Users.Add(uid);
        _nameModifier.RefreshNameModifiers(uid);

        EntityManager.AddComponents(uid, _proto.Index(merged.MobKit), true);

        if (_proto.Resolve(merged.MobProtection, out DamageModifierSetPrototype? protection))
        {
            // TryAdd leaves any modifier already held under this id in place.
            EnsureComp<DamageProtectionBuffComponent>(uid)
                .Modifiers.TryAdd(merged.MobProtection, protection);
        }

        // The mob speaks with the crewlet's accent, voice and sounds rather than its own.
        RemComp<ReplacementAccentComponent>(uid);
        if (TryComp<CrewletAccentComponent>(husk, out var accent))
            EnsureComp<CrewletAccentComponent>(uid).Name = accent.Name;

        if (TryComp<VocalComponent>(husk, out var vocal))
        {
            var set = EnsureComp<VocalComponent>(uid);
            set.EmoteSounds = vocal.EmoteSounds;
            set.ScreamId = vocal.ScreamId;
            Dirty(uid, set);
        }

        if (TryComp<SpeechComponent>(husk, out var speech))
        {
            var set = EnsureComp<SpeechComponent>(uid);
            set.SpeechSounds = speech.SpeechSounds;
            set.SpeechVerb = speech.SpeechVerb;
        }
    }

    /// <summary>
    ///     Stamps the anomaly's disguise on every mob it spawned since the spawn watch was last read.
    /// </summary>
    private void Stamp<T>(Entity<CrewletMergedAnomalyComponent> ent, ref T args)
    {
        _spawned.Clear();
        // Read on every event, even when nothing below applies, so mobs from this event are never
        // stamped by a later one.
        _spawnWatch.TakeSpawned(_spawned);

        if (_spawned.Count == 0
            || !TryComp<CrewletDisguiseComponent>(ent, out var disguise)
            || disguise.Husk is not { } husk
            || !TryComp<CrewletHuskComponent>(husk, out var huskComp)
            || !TryComp<EntitySpawnAnomalyComponent>(ent, out var spawner))
        {
            _spawned.Clear();
            return;
        }

        var origin = _transform.GetMapCoordinates(ent.Owner);

        foreach (var mob in _spawned)
        {
            if (!TerminatingOrDeleted(mob)
                && HasComp<MobStateComponent>(mob)
                && !HasComp<CrewletDisguiseComponent>(mob) // not an earlier merge's
                && !_container.IsEntityInContainer(mob)
                && SpawnedBy(spawner, mob, origin))
            {
                Disguise(mob, ent.Comp, disguise, husk, huskComp);
            }
        }

        _spawned.Clear();
    }

    /// <summary>
    ///     Whether <paramref name="uid"/> was produced by this anomaly, as opposed to anything else that
    ///     arrived at the same event.
    /// </summary>
    private bool SpawnedBy(EntitySpawnAnomalyComponent spawner, EntityUid uid, MapCoordinates origin)
    {
        // An entity without a prototype never counts.
        if (MetaData(uid).EntityPrototype?.ID is not { } id)
            return false;

        var seen = _transform.GetMapCoordinates(uid);
        if (seen.MapId != origin.MapId)
            return false;

        // Only a prototype of an entry whose range, plus some slack, reaches the mob counts.
        var distance = (seen.Position - origin.Position).Length();
        foreach (var entry in spawner.Entries)
        {
            if (distance > entry.Settings.MaxRange + SpawnRangeMargin)
                continue;

            foreach (var spawn in entry.Spawns)
            {
                if (spawn.Id == id)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    ///     Names a disguised mob after the crewlet it carries.
    /// </summary>
    private void OnRefreshName(Entity<CrewletDisguiseComponent> ent, ref RefreshNameModifiersEvent args)
    {
        // The anomaly carries a disguise too but is not a mob, so its own name is left alone.
        if (ent.Comp.Husk is not { } husk
            || !HasComp<MobStateComponent>(ent)
            || TerminatingOrDeleted(husk))
        {
            return;
        }

        args.AddModifier(DisguiseName, int.MaxValue, ("name", Name(husk)));
    }

    /// <summary>
    ///     A disguised mob that dies loses its disguise.
    /// </summary>
    private void OnDisguisedStateChanged(Entity<CrewletDisguiseComponent> ent,
        ref MobStateChangedEvent args)
    {
        if (args.NewMobState != MobState.Dead)
            return;

        // Removing the component runs OnDisguiseShutdown, which takes the mob out of the husk's
        // Users.
        RemComp(ent, ent.Comp);
        _nameModifier.RefreshNameModifiers(ent.Owner);
    }

    private void OnDisguiseShutdown(Entity<CrewletDisguiseComponent> ent, ref ComponentShutdown args)
    {
        if (ent.Comp.Husk is not { } husk || !TryComp<CrewletHuskComponent>(husk, out var huskComp))
            return;

        // The husk is dropped wherever its anomaly last stood.
        if (HasComp<CrewletMergedAnomalyComponent>(ent))
        {
            var coords = _transform.GetMapCoordinates(ent.Owner);
            // An anomaly sent to nullspace keeps the last real position as the drop point.
            if (coords.MapId != MapId.Nullspace)
                huskComp.DropAt = coords;
        }

        // Remove fails for a user already gone, so a husk is queued once; the set also drops
        // duplicates.
        if (huskComp.Users.Remove(ent) && huskComp.Users.Count == 0)
            _pendingRelease.Add(husk);
    }

    private void OnGetPointsPerSecond(Entity<ResearchClientComponent> ent,
        ref ResearchServerGetPointsPerSecondEvent args)
    {
        // The bonus applies only while the vessel is powered.
        if (TryComp<AnomalyVesselComponent>(ent, out var vessel)
            && vessel.Anomaly is { } anomaly
            && TryComp<CrewletMergedAnomalyComponent>(anomaly, out var merged)
            && _power.IsPowered(ent.Owner))
        {
            // Added on top of the base points: a value of 100, multiplier 2 and bonus 1.5 adds
            // 300. The cast truncates the fraction.
            args.Points += (int)(_anomaly.GetAnomalyPointValue(anomaly) * vessel.PointMultiplier * merged.PointBonus);
        }
    }

    /// <summary>
    ///     Once nothing uses a husk any more, drops it where it was anchored, sheds everything it
    ///     carries, and deletes it.
    /// </summary>
    private void Release(EntityUid husk)
    {
        // Rechecked because a mob may have been disguised between queueing and now.
        if (TerminatingOrDeleted(husk)
            || !TryComp<CrewletHuskComponent>(husk, out var huskComp)
            || huskComp.Users.Count > 0)
        {
            return;
        }

        var drop = huskComp.DropAt;
        // If the drop map is gone, the husk is deleted with everything it carries instead of being
        // dropped.
        if (_map.TryGetMap(drop.MapId, out var map) && !TerminatingOrDeleted(map.Value))
        {
            _pvsOverride.RemoveGlobalOverride(husk);
            _transform.SetMapCoordinates(husk, drop);
            _crewlet.DropEverything(husk);
        }

        QueueDel(husk);
    }

    /// <summary>
    ///     Gets the paused map husks are kept on, creating it if needed.
    /// </summary>
    private EntityUid EnsureHuskMap()
    {
        // A husk map that was deleted is created afresh.
        if (_huskMap is { } map && Exists(map))
            return map;

        map = _map.CreateMap();
        _metaData.SetEntityName(map, Loc.GetString("crewlet-husk-map-name"));
        _map.SetPaused(map, true);
        _huskMap = map;
        return map;
    }

    /// <summary>
    ///     Deletes the husk map, and the husks on it, before the next round.
    /// </summary>
    private void OnRoundRestart(RoundRestartCleanupEvent args)
    {
        // Husks still queued die with the map, so the queue is emptied too.
        _pendingRelease.Clear();
        if (_huskMap is { } map && Exists(map))
            Del(map);

        _huskMap = null;
    }

    /// <summary>
    ///     Mobs taken from the spawn watch while an anomaly stamps its disguise.
    /// </summary>
    private readonly List<EntityUid> _spawned = [];

    /// <summary>
    ///     <see cref="Release"/>'s queue. Swapped into <see cref="_releasing"/> before it runs, so a
    ///     husk queued while releasing is kept for the next update.
    /// </summary>
    private readonly HashSet<EntityUid> _pendingRelease = [];
    /// <summary>
    /// Scratch list that Update releases from, kept apart from the queue that may grow meanwhile.
    /// </summary>
    private readonly List<EntityUid> _releasing = [];

    /// <summary>
    ///     Scratch list of the mob spawns an anomaly's entries list, used by <see cref="PickMob"/>.
    /// </summary>
    private readonly List<(AnomalySpawnSettings Settings, EntProtoId Id)> _mobSpawns = [];

    private static readonly LocId DisguiseName = "crewlet-disguise-name";
}

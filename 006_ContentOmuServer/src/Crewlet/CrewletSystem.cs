/*
 * Turns a humanoid or borg chassis that has a player mind into a crewlet copy, ties it to an
 * owner, and runs its timed lifecycle until it melts. TryCreate first checks CanCreate. It then
 * clones a humanoid through the cloning system, or spawns and strips a fresh chassis for a borg.
 * Finally it layers on the kit components, tags, damage modifiers, language, names and the owner
 * link. The owner link lives on both sides, in CrewletComponent.CrewletOwner and
 * CrewletOwnerComponent.Crewlets, and SetOwner, Disown and the two shutdown handlers keep the two
 * in step. Update drives regeneration ticks, flesh form expiry, melting after death and a
 * once-a-minute NPC recovery sweep.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;
using Content.Omu.Shared.Crewlet;
using Content.Server._EinsteinEngines.Language;
using Content.Server.Chat;
using Content.Server.Chat.Systems;
using Content.Server.Cloning;
using Content.Server.Ghost.Roles.Components;
using Content.Server.NPC.Components;
using Content.Server.NPC.HTN;
using Content.Server.NPC.Systems;
using Content.Shared._EinsteinEngines.Language;
using Content.Shared._EinsteinEngines.Language.Components;
using Content.Shared._Shitmed.Damage;
using Content.Shared._Shitmed.Targeting;
using Content.Shared.Bed.Cryostorage;
using Content.Shared.Chat;
using Content.Shared.Chat.Prototypes;
using Content.Shared.Clothing.Components;
using Content.Shared.Cloning;
using Content.Shared.Cloning.Events;
using Content.Shared.Damage;
using Content.Shared.Damage.Systems;
using Content.Shared.Damage.Components;
using Content.Shared.Damage.Prototypes;
using Content.Shared.Database;
using Content.Shared.Explosion.Components;
using Content.Shared.Emp;
using Content.Shared.Explosion.EntitySystems;
using Content.Shared.Examine;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Humanoid;
using Content.Shared.Inventory;
using Content.Shared.Jittering;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Shared.Maps;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.NameIdentifier;
using Content.Shared.NameModifier.EntitySystems;
using Content.Shared.NPC;
using Content.Shared.Movement.Components;
using Content.Shared.Movement.Systems;
using Content.Shared.Nutrition.Components;
using Content.Shared.Physics;
using Content.Shared.PowerCell;
using Content.Shared.PowerCell.Components;
using Content.Shared.Silicons.Borgs;
using Content.Shared.Silicons.Borgs.Components;
using Content.Shared.Speech;
using Content.Shared.Speech.Components;
using Content.Shared.SSDIndicator;
using Content.Shared.Storage;
using Content.Shared.StatusEffect;
using Content.Shared.Tag;
using Content.Shared.Trigger.Components;
using Content.Shared.Trigger.Components.Effects;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;
using Robust.Shared.Physics.Systems;
using Robust.Shared.Random;
using Robust.Shared.Spawners;
using Robust.Shared.Timing;
using TileRef = Robust.Shared.Map.TileRef;

namespace Content.Omu.Server.Crewlet;

public sealed class CrewletSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly IPrototypeManager _proto = default!;
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly ITileDefinitionManager _tileDefinitions = default!;
    [Dependency] private readonly CloningSystem _cloning = default!;
    [Dependency] private readonly DamageableSystem _damageable = default!;
    [Dependency] private readonly InventorySystem _inventory = default!;
    [Dependency] private readonly LanguageSystem _language = default!;
    [Dependency] private readonly MetaDataSystem _metaData = default!;
    [Dependency] private readonly MovementSpeedModifierSystem _movementSpeed = default!;
    [Dependency] private readonly NameModifierSystem _nameModifier = default!;
    [Dependency] private readonly NPCSystem _npc = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedHandsSystem _hands = default!;
    [Dependency] private readonly SharedJitteringSystem _jitter = default!;
    [Dependency] private readonly SharedMapSystem _map = default!;
    [Dependency] private readonly SharedMindSystem _mind = default!;
    [Dependency] private readonly SharedPhysicsSystem _physics = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;
    [Dependency] private readonly TagSystem _tag = default!;
    [Dependency] private readonly TileSystem _tile = default!;
    [Dependency] private readonly TurfSystem _turf = default!;
    /// <summary>
    /// Scratch list that Flare reuses instead of allocating a new one per call. It is cleared
    /// before and after each use, so it never holds tiles between calls.
    /// </summary>
    private readonly List<TileRef> _fleshTiles = [];
    /// <summary>
    /// Starts at zero time, so the first Update runs RecoverNpcs at once, and later runs follow
    /// every NpcCheckInterval.
    /// </summary>
    private TimeSpan _nextNpcCheck;

    private static readonly ProtoId<CloningSettingsPrototype> Settings = "Crewlet";
    private static readonly EntProtoId Kit = "CrewletKit";
    private static readonly EntProtoId ChassisKit = "CrewletChassisKit";
    private static readonly EntProtoId FlareEffect = "CrewletFlare";
    private static readonly TimeSpan NpcCheckInterval = TimeSpan.FromMinutes(1);
    private const string FleshFloor = "FloorFlesh";
    /// <summary>
    /// Upper bound on how many eligible tiles one Flare converts to flesh floor.
    /// </summary>
    private const int FleshTiles = 4;
    /// <summary>
    /// Radius in world units, measured from the crewlet to tile centres. A value of 1.6 reaches
    /// orthogonal neighbours (distance 1) and diagonal ones (about 1.41) but not tiles two steps
    /// away.
    /// </summary>
    private const float FleshRange = 1.6f;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<CrewletComponent, MobStateChangedEvent>(OnMobStateChanged);
        SubscribeLocalEvent<CrewletComponent, ComponentShutdown>(OnCrewletShutdown);
        SubscribeLocalEvent<CrewletOwnerComponent, ComponentShutdown>(OnOwnerShutdown);
        SubscribeLocalEvent<CrewletRegenComponent, MapInitEvent>(OnRegenMapInit);
        // Ordered after EmoteOnDamageSystem so that OnHarmed sees the LastEmoteTime that system
        // has just set for this same damage event.
        SubscribeLocalEvent<CrewletHarmScreamComponent, DamageChangedEvent>(OnHarmed, after: [typeof(EmoteOnDamageSystem)]);
        SubscribeLocalEvent<CrewletHarmScreamComponent, BeforeEmoteEvent>(OnBeforeEmote);
    }

    /// <summary>
    /// Rejects templates that are neither humanoid nor borg chassis, that are already crewlets, or
    /// whose mind has no user id. It then lets other systems veto the copy through a
    /// CloningAttemptEvent built from the Crewlet cloning settings.
    /// </summary>
    public bool CanCreate(EntityUid template)
    {
        var cloneable = HasComp<HumanoidAppearanceComponent>(template) || HasComp<BorgChassisComponent>(template);
        if (!cloneable || HasComp<CrewletComponent>(template) || !_mind.TryGetMind(template, out _, out var mind) || mind.UserId == null)
            return false;

        var attempt = new CloningAttemptEvent(_proto.Index(Settings), false);
        RaiseLocalEvent(template, ref attempt);
        return !attempt.Cancelled;
    }

    public bool TryCreate(EntityUid template, EntityUid owner, MapCoordinates coords, [NotNullWhen(true)] out EntityUid? crewlet)
    {
        crewlet = null;
        if (!CanCreate(template))
            return false;

        // Borg chassis go through SpawnChassis instead of the cloning system. Either path can
        // leave crewlet null: the template may lack a prototype, or cloning may fail.
        if (HasComp<BorgChassisComponent>(template))
            crewlet = SpawnChassis(template, coords);
        else
            _cloning.TryCloning(template, coords, Settings, out crewlet);

        if (crewlet is not { } clone)
            return false;

        // removeExisting: true makes the kit's versions replace any matching components the clone
        // already has.
        EntityManager.AddComponents(clone, _proto.Index(Kit), removeExisting: true);
        RemComp<MindExaminableComponent>(clone);
        RemComp<PassiveDamageComponent>(clone);
        RemComp<SSDIndicatorComponent>(clone);
        RemComp<CanEnterCryostorageComponent>(clone);

        // Hunger and thirst survive only if the template had them. A template without hunger
        // therefore yields a clone without hunger, even if the clone gained hunger from its
        // prototype or the kit.
        if (!HasComp<HungerComponent>(template))
            RemComp<HungerComponent>(clone);

        if (!HasComp<ThirstComponent>(template))
            RemComp<ThirstComponent>(clone);

        var component = EnsureComp<CrewletComponent>(clone);
        _tag.AddTags(clone, component.Tags);

        // TryAdd is keyed by the modifier set id, so an entry already stored under that id is
        // kept, not overwritten.
        if (_proto.Resolve(component.DamageModifierSet, out var modifierSet))
            EnsureComp<DamageProtectionBuffComponent>(clone).Modifiers.TryAdd(component.DamageModifierSet, modifierSet);

        _physics.ScaleFixtures(clone, component.FixtureScale);
        _language.AddLanguage(clone, component.Language, addSpoken: true, addUnderstood: true);
        _language.SetLanguage(clone, component.Language);

        // Uses the base name without modifiers. For "The Captain", the short name is "Captain",
        // and that becomes both the call name argument and the accent name.
        var templateName = _nameModifier.GetBaseName(template);
        var shortName = GetShortName(templateName);
        component.Template = template;
        component.TemplateName = templateName;
        component.CallName = Loc.GetString("crewlet-name", ("name", shortName));
        EnsureComp<CrewletAccentComponent>(clone).Name = shortName;
        _metaData.SetEntityName(clone, component.CallName);
        _metaData.SetEntityDescription(clone, Loc.GetString("crewlet-description", ("name", templateName)));
        // Runs last, after the component's fields are filled, so the owner side is only linked for
        // a fully set up crewlet.
        SetOwner((clone, component), owner);
        return true;
    }

    /// <summary>
    /// Spawns a new entity from the template's prototype instead of copying the template. Only the
    /// selected borg type and subtype are carried over. Brain, module and power cell containers are
    /// emptied, and components for transponder, self-destruct, naming and ghost roles are removed
    /// before the chassis kit goes on. Returns null if the template has no prototype.
    /// </summary>
    private EntityUid? SpawnChassis(EntityUid template, MapCoordinates coords)
    {
        if (Prototype(template) is not { } proto)
            return null;

        var clone = Spawn(proto.ID, coords);

        // The subtype is copied only together with a type that has actually been selected.
        if (TryComp(template, out BorgSwitchableTypeComponent? switchable) && switchable.SelectedBorgType != null)
        {
            CopyComp(template, clone, switchable);

            if (TryComp(template, out BorgSwitchableSubtypeComponent? switchableSubtype))
                CopyComp(template, clone, switchableSubtype);
        }

        if (TryComp(clone, out BorgChassisComponent? chassis))
        {
            _container.CleanContainer(chassis.BrainContainer);
            _container.CleanContainer(chassis.ModuleContainer);
        }

        if (TryComp(clone, out PowerCellSlotComponent? cellSlot) && _container.TryGetContainer(clone, cellSlot.CellSlotId, out var cellContainer))
            _container.CleanContainer(cellContainer);

        RemComp<BorgTransponderComponent>(clone);
        RemComp<TimerTriggerComponent>(clone);
        RemComp<ExplodeOnTriggerComponent>(clone);
        RemComp<ExplosiveComponent>(clone);
        RemComp<NameIdentifierComponent>(clone);
        RemComp<GhostRoleComponent>(clone);
        RemComp<GhostTakeoverAvailableComponent>(clone);
        EntityManager.AddComponents(clone, _proto.Index(ChassisKit), removeExisting: true);

        if (TryComp(clone, out MovementSpeedModifierComponent? movement))
        {
            // Passes BaseSprintSpeed for both walk and sprint, so the chassis moves at sprint
            // speed either way. The refresh recomputes the current speeds from the new base
            // values.
            _movementSpeed.ChangeBaseSpeed(clone, movement.BaseSprintSpeed, movement.BaseSprintSpeed, movement.Acceleration, movement);
            _movementSpeed.RefreshMovementSpeedModifiers(clone, movement);
        }

        return clone;
    }

    /// <summary>
    /// Changes or clears a crewlet's owner and keeps both sides of the relationship in sync.
    /// </summary>
    /// <param name="crewlet">The crewlet whose owner is changing.</param>
    /// <param name="owner">The new owner, or <c>null</c> to leave the crewlet unowned.</param>
    public void SetOwner(Entity<CrewletComponent> crewlet, EntityUid? owner)
    {
        // The previous owner is disowned first so its collection drops this crewlet. If the new
        // owner is the same entity, Disown may remove its owner component when the collection
        // empties, and EnsureComp below adds it back.
        if (crewlet.Comp.CrewletOwner is { } previous)
            Disown(previous, crewlet);

        crewlet.Comp.CrewletOwner = owner;

        if (owner is not { } current)
            return;

        EnsureComp<CrewletOwnerComponent>(current).Crewlets.Add(crewlet);
    }

    /// <summary>
    /// Spawns the flare effect and corrupts nearby free floor with flesh.
    /// </summary>
    /// <param name="uid">The crewlet using the ability.</param>
    public void Flare(EntityUid uid)
    {
        // The flare effect spawns even off-grid; only the flesh conversion needs a grid.
        var xform = Transform(uid);
        SpawnAtPosition(FlareEffect, xform.Coordinates);

        if (xform.GridUid is not { } gridUid || !TryComp(gridUid, out MapGridComponent? grid))
            return;

        var worldPos = _transform.GetWorldPosition(xform);
        _fleshTiles.Clear();
        // The circle query can return tiles whose centres lie outside the radius, so the centre
        // distance check filters them. Space tiles and tiles blocked by impassable objects are
        // skipped as well.
        foreach (var tile in _map.GetTilesIntersecting(gridUid, grid, new Circle(worldPos, FleshRange)))
        {
            if (Vector2.Distance(_map.GridTileToWorldPos(gridUid, grid, tile.GridIndices), worldPos) > FleshRange ||
                _turf.IsSpace(tile) ||
                _turf.IsTileBlocked(tile, CollisionGroup.Impassable))
                continue;

            _fleshTiles.Add(tile);
        }

        // Shuffling and then taking the first min(FleshTiles, count) tiles picks them at random.
        // With 9 eligible tiles, 4 random ones change; with 2 eligible, both change.
        _random.Shuffle(_fleshTiles);
        var flesh = (ContentTileDefinition) _tileDefinitions[FleshFloor];
        for (var i = 0; i < Math.Min(FleshTiles, _fleshTiles.Count); i++)
            _tile.ReplaceTile(_fleshTiles[i], flesh);

        _fleshTiles.Clear();
    }

    /// <summary>
    /// Starts or refreshes the temporary flesh form.
    /// </summary>
    /// <param name="uid">The transforming crewlet.</param>
    /// <param name="form">The attached form entity.</param>
    /// <param name="duration">How long the form lasts.</param>
    public void FleshForm(EntityUid uid, EntProtoId form, TimeSpan duration)
    {
        // Refreshing deletes the old form entity before spawning a new one, so at most one exists
        // per crewlet. Until is reset to now plus duration, not extended. The form is attached at
        // zero offset so it follows the crewlet. Update removes it once Until passes.
        var component = EnsureComp<CrewletFleshFormComponent>(uid);
        if (component.Form is { } existing)
            QueueDel(existing);

        component.Form = SpawnAttachedTo(form, new EntityCoordinates(uid, Vector2.Zero));
        component.Until = _timing.CurTime + duration;
    }

    /// <summary>
    /// Plays the crewlet's scream with its own pitch, volume and reverb.
    /// </summary>
    public void Wail(Entity<CrewletComponent> crewlet, EntityCoordinates coords)
    {
        if (!TryComp(crewlet, out VocalComponent? vocal) ||
            vocal.EmoteSounds is not { } soundsId ||
            !_proto.Resolve(soundsId, out var sounds))
            return;

        // Falls back to the prototype's fallback sound when it has no entry for this scream id. If
        // neither exists, nothing plays.
        if (!sounds.Sounds.TryGetValue(vocal.ScreamId, out var sound))
            sound = sounds.FallbackSound;

        if (sound == null)
            return;

        // Prototype-wide params win over the sound's own params. Pitch and volume adjustments are
        // then applied on top.
        var parameters = (sounds.GeneralParams ?? sound.Params).WithPitchScale(crewlet.Comp.WailPitch);
        parameters = parameters.AddVolume(crewlet.Comp.WailVolume);

        if (_audio.PlayPvs(sound, coords, parameters) is not { } playing)
            return;

        // Despawn lifetime is divided by the pitch so the audio entity lasts as long as the faster
        // or slower playback. At pitch 2 the lifetime halves; at pitch 0.5 it doubles.
        if (TryComp(playing.Item1, out TimedDespawnComponent? despawn))
            despawn.Lifetime /= playing.Item2.Params.Pitch;

        // Reverb is applied only if an auxiliary with the configured name exists.
        if (_audio.Auxiliaries.TryGetValue(crewlet.Comp.WailReverb, out var reverb))
            _audio.SetAuxiliary(playing.Item1, playing.Item2, reverb);
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        var now = _timing.CurTime;
        var regenQuery = EntityQueryEnumerator<
            CrewletRegenComponent,
            DamageableComponent,
            MobStateComponent>();
        while (regenQuery.MoveNext(
                   out var uid,
                   out var regen,
                   out var damageable,
                   out var state))
        {
            if (now < regen.NextRegen)
                continue;

            // The next tick is scheduled before the damage and state checks, so an undamaged
            // crewlet, or one in a disallowed state, still waits a full interval before it is
            // checked again.
            regen.NextRegen = now + regen.Interval;
            if (damageable.TotalDamage <= 0 || !regen.AllowedStates.Contains(state.CurrentState))
                continue;

            // Ignores resistances, does not interrupt do-afters, and splits the change across all
            // body parts.
            _damageable.TryChangeDamage(
                uid,
                regen.Damage,
                ignoreResistances: true,
                interruptsDoAfters: false,
                damageable: damageable,
                targetPart: TargetBodyPart.All,
                splitDamage: SplitDamageBehavior.Split);
        }

        var fleshQuery = EntityQueryEnumerator<CrewletFleshFormComponent>();
        while (fleshQuery.MoveNext(out var uid, out var flesh))
        {
            if (now < flesh.Until)
                continue;

            if (flesh.Form is { } form)
                QueueDel(form);

            // Deferred removal, because the component is being enumerated.
            RemCompDeferred<CrewletFleshFormComponent>(uid);
        }

        var meltQuery = EntityQueryEnumerator<CrewletMeltingComponent, CrewletComponent, TransformComponent>();
        while (meltQuery.MoveNext(out var uid, out var melting, out var component, out var xform))
        {
            if (now < melting.MeltAt)
                continue;

            // The crewlet wails at its position and drops its items before its melt effect spawns
            // and it is queued for deletion, so carried items stay in the world.
            Wail((uid, component), xform.Coordinates);
            DropEverything(uid);
            SpawnAtPosition(component.MeltEffect, xform.Coordinates);
            QueueDel(uid);
        }

        // The NPC check comes last and returns early, so the loops above still run every tick.
        if (now < _nextNpcCheck)
            return;

        _nextNpcCheck = now + NpcCheckInterval;
        RecoverNpcs();
    }

    /// <summary>
    /// Finds living crewlets that are not husks, not melting, and not player-driven (no actor and
    /// no mind). It restores any whose AI is missing or asleep.
    /// </summary>
    private void RecoverNpcs()
    {
        var query = EntityQueryEnumerator<CrewletComponent, MobStateComponent>();
        while (query.MoveNext(out var uid, out _, out var state))
        {
            if (state.CurrentState != MobState.Alive)
                continue;
            if (HasComp<CrewletHuskComponent>(uid))
                continue;
            if (HasComp<CrewletMeltingComponent>(uid))
                continue;
            if (HasComp<ActorComponent>(uid))
                continue;
            if (TryComp(uid, out MindContainerComponent? mind) && mind.HasMind)
                continue;
            // A crewlet that has both the HTN and brain components is skipped only if it is also
            // an active NPC. Lacking either component, or being inactive, leads to recovery.
            if (HasComp<HTNComponent>(uid) && HasComp<CrewletBrainComponent>(uid))
            {
                if (HasComp<ActiveNPCComponent>(uid))
                    continue;
            }

            Log.Warning($"Recovering the NPC of {ToPrettyString(uid)}");
            // removeExisting: false adds only the kit components that are missing and leaves
            // existing ones untouched. The NPC is then woken.
            EntityManager.AddComponents(uid, _proto.Index(Kit), removeExisting: false);
            _npc.WakeNPC(uid);
        }
    }

    private void OnMobStateChanged(Entity<CrewletComponent> ent, ref MobStateChangedEvent args)
    {
        // Any non-dead state cancels a pending melt, so a crewlet revived before MeltAt is spared.
        if (args.NewMobState != MobState.Dead)
        {
            RemComp<CrewletMeltingComponent>(ent);
            return;
        }

        // A crewlet that is already melting keeps its original MeltAt; dying again does not push
        // the timer back.
        if (HasComp<CrewletMeltingComponent>(ent))
            return;

        var melting = EnsureComp<CrewletMeltingComponent>(ent);
        melting.MeltAt = _timing.CurTime + ent.Comp.MeltDelay;
        // The jitter lasts MeltDelay, so the shaking ends together with the melt.
        _jitter.DoJitter(
            ent,
            ent.Comp.MeltDelay,
            refresh: true,
            ent.Comp.JitterAmplitude,
            ent.Comp.JitterFrequency,
            forceValueChange: true);
        SpawnAtPosition(ent.Comp.ThroesEffect, Transform(ent).Coordinates);
    }

    private void OnRegenMapInit(Entity<CrewletRegenComponent> ent, ref MapInitEvent args)
    {
        // The first regeneration comes one interval after map init, not on the first Update.
        ent.Comp.NextRegen = _timing.CurTime + ent.Comp.Interval;
    }

    private void OnHarmed(Entity<CrewletHarmScreamComponent> ent, ref DamageChangedEvent args)
    {
        var now = _timing.CurTime;
        var screams = ent.Comp.Screams;

        // Counts a scream only when it is not hushed, not player-minded, and EmoteOnDamage emoted
        // at exactly this tick. A tick whose scream was already recorded is also skipped, so
        // several damage events in one tick count as one scream.
        if (now < ent.Comp.HushedUntil ||
            _mind.TryGetMind(ent, out _, out _) ||
            !TryComp(ent, out EmoteOnDamageComponent? emote) ||
            emote.LastEmoteTime != now ||
            screams.Count > 0 && screams[^1] == now)
            return;

        // Sliding window of recent screams. With Limit 3 and Window 5s, screams at 0s, 2s and 4s
        // reach the limit, which clears the list and hushes until 4s plus Cooldown. A scream at 6s
        // after one at 0s drops the old entry, since 6s is more than 5s after it.
        screams.RemoveAll(time => now - time > ent.Comp.Window);
        screams.Add(now);
        if (screams.Count < ent.Comp.Limit)
            return;

        screams.Clear();
        ent.Comp.HushedUntil = now + ent.Comp.Cooldown;
    }

    private void OnBeforeEmote(Entity<CrewletHarmScreamComponent> ent, ref BeforeEmoteEvent args)
    {
        // Cancels only the configured emote, and only while hushed and not player-minded.
        if (_timing.CurTime < ent.Comp.HushedUntil &&
            args.Emote.ID == ent.Comp.Emote &&
            !_mind.TryGetMind(ent, out _, out _))
            args.Cancel();
    }

    /// <summary>
    /// Cleans up shared crewlet bookkeeping when one crewlet instance is removed.
    /// </summary>
    private void OnCrewletShutdown(Entity<CrewletComponent> ent, ref ComponentShutdown args)
    {
        if (ent.Comp.CrewletOwner is { } owner)
            Disown(owner, ent);
    }

    /// <summary>
    /// Clears stale references from crewlets when an owner is removed.
    /// </summary>
    private void OnOwnerShutdown(Entity<CrewletOwnerComponent> ent, ref ComponentShutdown args)
    {
        // The collection is copied and cleared first. SetOwner then calls Disown, which finds the
        // crewlet already gone, so the collection is not changed during iteration and the
        // shutting-down component is not removed again.
        var crewlets = ent.Comp.Crewlets.ToArray();
        ent.Comp.Crewlets.Clear();

        foreach (var uid in crewlets)
        {
            if (TerminatingOrDeleted(uid) || !TryComp(uid, out CrewletComponent? component))
                continue;

            // Crewlets that have since been given another owner are left alone.
            if (component.CrewletOwner == ent.Owner)
                SetOwner((uid, component), null);
        }
    }

    /// <summary>
    /// Removes one crewlet from its owner and drops the owner link when no crewlets remain.
    /// </summary>
    private void Disown(EntityUid owner, EntityUid crewlet)
    {
        if (!TryComp(owner, out CrewletOwnerComponent? links))
            return;

        // The owner component is removed only if this crewlet was actually in it, none remain, and
        // the owner is not already being deleted.
        if (links.Crewlets.Remove(crewlet) && links.Crewlets.Count == 0 && !TerminatingOrDeleted(owner))
            RemComp(owner, links);
    }

    /// <summary>
    /// Drops everything a crewlet is carrying before it returns to flesh.
    /// </summary>
    public void DropEverything(EntityUid uid)
    {
        // Unequips every inventory slot silently and forcibly, reparenting the items. It then
        // drops held items without action blocker checks, which also works while dead, and finally
        // empties any storage container.
        if (_inventory.TryGetContainerSlotEnumerator(uid, out var slots))
        {
            while (slots.MoveNext(out var slot))
            {
                _inventory.TryUnequip(
                    uid,
                    slot.ID,
                    silent: true,
                    force: true,
                    predicted: false,
                    inventory: null,
                    clothing: null,
                    reparent: true);
            }
        }

        foreach (var held in _hands.EnumerateHeld(uid))
            _hands.TryDrop(uid, held, checkActionBlocker: false);

        if (TryComp(uid, out StorageComponent? storage))
            _container.EmptyContainer(storage.Container);
    }

    /// <summary>
    /// Returns the first word of a display name, skipping a leading "The".
    /// </summary>
    public static string GetShortName(string fullName)
    {
        // Hyphens become spaces, and a null separator splits on whitespace. "The Captain-Smith"
        // gives The, Captain, Smith and returns "Captain". A lone "The" returns "The". A name that
        // is only whitespace returns unchanged.
        var parts = fullName.Replace('-', ' ').Split(null as char[], StringSplitOptions.RemoveEmptyEntries);
        return parts.Length == 0 ? fullName : parts.Length > 1 && parts[0].Equals("The", StringComparison.OrdinalIgnoreCase) ? parts[1] : parts[0];
    }
}

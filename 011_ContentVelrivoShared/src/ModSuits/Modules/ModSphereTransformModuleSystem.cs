/*
 * Lets a modsuit module turn its wearer into a rolling sphere and fire a paced missile barrage
 * from that form. Activation is refused when the wearer is weightless, buckled or ensnared.
 * ApplyForm then puts a ModSphereFormComponent on the wearer and grants the missile action, and
 * RevertForm undoes both when the module is deactivated or the suit changes wearer. While the form
 * exists, its handlers block walking, interaction, item handling, slipping and most knockdowns,
 * and clamped client steering input is stored on it. On the server, Update asks the suit to
 * deactivate modules whose wearer can no longer roll, then fires each module's pending missiles
 * one per interval toward a fixed map point.
 */
using System.Numerics;
using Content.Velrivo.Common.Stunnable;
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared._Velrivo.Wizard.Projectiles;
using Content.Shared._Lavaland.Atmos;
using Content.Lavaland.Common.Mobs;
using Content.Shared.ActionBlocker;
using Content.Shared.Actions;
using Content.Shared.Actions.Components;
using Content.Shared.Atmos;
using Content.Shared.Buckle.Components;
using Content.Shared.Damage.Components;
using Content.Shared.Ensnaring.Components;
using Content.Shared.Explosion;
using Content.Shared.Gravity;
using Content.Shared.Hands;
using Content.Shared.Interaction.Events;
using Content.Shared.Item;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Content.Shared.Movement.Components;
using Content.Shared.Movement.Events;
using Content.Shared.Popups;
using Content.Shared.Projectiles;
using Content.Shared.Slippery;
using Content.Shared.Stunnable;
using Content.Shared.Throwing;
using Content.Shared.Weapons.Ranged.Systems;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Physics.Systems;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Lets a modsuit wearer roll up into a sphere form, with an action that fires
/// a paced mining missile barrage while transformed.
/// </summary>
public sealed class ModSphereTransformModuleSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly ActionBlockerSystem _actionBlocker = default!;
    [Dependency] private readonly ActionContainerSystem _actionContainer = default!;
    [Dependency] private readonly EntityLookupSystem _lookup = default!;
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly MobStateSystem _mobState = default!;
    [Dependency] private readonly SharedActionsSystem _actions = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedGravitySystem _gravity = default!;
    [Dependency] private readonly SharedGunSystem _gun = default!;
    [Dependency] private readonly SharedLavalandAtmosphereSystem _lavalandAtmos = default!;
    [Dependency] private readonly SharedPhysicsSystem _physics = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;

    /// <summary>
    /// Largest steer offset accepted from a client.
    /// </summary>
    private const float MaxSteerOffset = 16f;

    /// <summary>
    /// Reused buffer: forms are collected during the query and deactivated only after enumeration
    /// ends, so deactivation never runs in the middle of the component query.
    /// </summary>
    private readonly List<Entity<ModSphereFormComponent>> _toDeactivate = new();
    /// <summary>
    /// Reused set, cleared before each homing lookup, so a new collection is not allocated per
    /// missile.
    /// </summary>
    private readonly HashSet<Entity<MobStateComponent>> _homingCandidates = new();

    [SubscribeLocalEvent]
    private void OnMapInit(Entity<ModSphereTransformModuleComponent> ent, ref MapInitEvent args)
    {
        // The module is dirtied only when EnsureAction returns true, so the stored action id is
        // networked to clients.
        if (_actionContainer.EnsureAction(ent, ref ent.Comp.MissileActionEntity, ent.Comp.MissileAction))
            Dirty(ent);
    }

    [SubscribeLocalEvent]
    private void OnActivateAttempt(Entity<ModSphereTransformModuleComponent> ent, ref ModModuleActivateAttemptEvent args)
    {
        // Attempts without a user pass through unchanged. Otherwise the checks run in order and
        // the first failure sets the cancel reason.
        if (args.User is not { } user)
            return;

        // Sphere movement is physics driven, so it cannot function weightless.
        if (_gravity.IsWeightless(user))
        {
            args.Cancelled = true;
            args.Reason = "modsuit-sphere-no-gravity";
            return;
        }

        if (TryComp<BuckleComponent>(user, out var buckle) && buckle.Buckled)
        {
            args.Cancelled = true;
            args.Reason = "modsuit-sphere-buckled";
            return;
        }

        if (IsEnsnared(user))
        {
            args.Cancelled = true;
            args.Reason = "modsuit-sphere-ensnared";
        }
    }

    [SubscribeLocalEvent]
    private void OnActivated(Entity<ModSphereTransformModuleComponent> ent, ref ModModuleActivatedEvent args)
    {
        // Without a wearer no form is created, although the module itself counts as activated.
        if (args.Wearer is { } wearer)
            ApplyForm(ent, wearer, args.Suit);
    }

    [SubscribeLocalEvent]
    private void OnDeactivated(Entity<ModSphereTransformModuleComponent> ent, ref ModModuleDeactivatedEvent args)
    {
        // An explicit deactivation plays the deactivate sound, unlike the silent revert on a
        // wearer change.
        RevertForm(ent, true);
    }

    [SubscribeLocalEvent]
    private void OnWearerChanged(Entity<ModSphereTransformModuleComponent> ent, ref ModSuitWearerChangedEvent args)
    {
        // Shed the module when the suit changes wearer.
        if (!_timing.ApplyingState &&
            TryComp<ModModuleComponent>(ent, out var module) && module.Active &&
            _modSuit.TryGetModuleSuit(ent, out var suit))
        {
            _modSuit.SetModuleActive(suit, (ent.Owner, module), false);
        }

        RevertForm(ent, false);
    }

    private void ApplyForm(Entity<ModSphereTransformModuleComponent> ent, EntityUid wearer, EntityUid suit)
    {
        // Replayed activations during state application and deleted wearers never create a form.
        if (_timing.ApplyingState || TerminatingOrDeleted(wearer))
            return;

        // EnsureComp may return an existing component, so every field is reset here. This keeps a
        // previous sphere's steering, thrust and hit list from carrying over.
        var form = EnsureComp<ModSphereFormComponent>(wearer);
        form.Module = ent;
        form.Drill = FindDrill(suit);
        form.PrimaryColor = ent.Comp.PrimaryColor;
        form.DarkColor = ent.Comp.DarkColor;
        form.AccentColor = ent.Comp.AccentColor;
        form.SteerOffset = Vector2.Zero;
        form.Thrusting = false;
        form.Hits.Clear();
        Dirty(wearer, form);

        // FormOwner is what RevertForm and TryGetFormOwner use to find the transformed wearer.
        ent.Comp.FormOwner = wearer;
        Dirty(ent);

        // Grant the missile action to the wearer while transformed.
        if (_actions.GetAction(ent.Comp.MissileActionEntity) is { } action)
            _actions.AddAction(wearer, action, ent.Owner);

        _audio.PlayPredicted(ent.Comp.ActivateSound, wearer, wearer);
    }

    private void RevertForm(Entity<ModSphereTransformModuleComponent> ent, bool playSound)
    {
        // With no FormOwner this returns at once, so a second revert, such as a deactivation
        // followed by a wearer change, does nothing.
        if (_timing.ApplyingState || ent.Comp.FormOwner is not { } wearer)
            return;

        // The module forgets the owner and drops any queued missiles even when the wearer is
        // already being deleted.
        ent.Comp.FormOwner = null;
        ent.Comp.PendingMissiles = 0;
        Dirty(ent);

        if (TerminatingOrDeleted(wearer))
            return;

        // Only touch the action if the wearer still holds it.
        if (_actions.GetAction(ent.Comp.MissileActionEntity) is { } action &&
            action.Comp.AttachedEntity == wearer)
        {
            _actions.RemoveProvidedAction(wearer, ent, action);
        }

        if (playSound)
            _audio.PlayPredicted(ent.Comp.DeactivateSound, wearer, wearer);

        // The form is removed only if it still points at this module. Removal is deferred;
        // OnFormShutdown then refreshes movement.
        if (TryComp<ModSphereFormComponent>(wearer, out var form) && form.Module == ent.Owner)
            RemCompDeferred(wearer, form);
    }

    /// <summary>
    /// Returns the first module in the suit's container that has ModSphereDrillComponent, or null
    /// if the suit has no ModSuitComponent or no such module is installed.
    /// </summary>
    private EntityUid? FindDrill(EntityUid suit)
    {
        if (!TryComp<ModSuitComponent>(suit, out var comp))
            return null;

        foreach (var item in comp.ModulesContainer.ContainedEntities)
        {
            if (HasComp<ModSphereDrillComponent>(item))
                return item;
        }

        return null;
    }

    [SubscribeLocalEvent]
    private void OnDrillInstalled(Entity<ModSphereDrillComponent> ent, ref ModModuleInstalledEvent args)
    {
        RefreshDrill(args.Suit);
    }

    [SubscribeLocalEvent]
    private void OnDrillRemoved(Entity<ModSphereDrillComponent> ent, ref ModModuleRemovedEvent args)
    {
        RefreshDrill(args.Suit);
    }

    private void RefreshDrill(EntityUid suit)
    {
        // Installed modules replay on load - no live form exists during state application.
        if (_timing.ApplyingState ||
            !TryComp<ModSuitComponent>(suit, out var comp) ||
            comp.Wearer is not { } wearer ||
            !TryComp<ModSphereFormComponent>(wearer, out var form))
        {
            return;
        }

        // This only updates a live form. Without one, the drill is looked up again on the next
        // ApplyForm.
        form.Drill = FindDrill(suit);
        Dirty(wearer, form);
    }

    [SubscribeLocalEvent]
    private void OnMissileAction(Entity<ModSphereTransformModuleComponent> ent, ref ModSphereMissileActionEvent args)
    {
        if (args.Handled)
            return;

        var wearer = args.Performer;
        // The action counts only when the performer's form belongs to this module and the module
        // is installed in a suit.
        if (!TryComp<ModSphereFormComponent>(wearer, out var form) ||
            form.Module != ent.Owner ||
            !_modSuit.TryGetModuleSuit(ent, out var suit))
        {
            return;
        }

        // Missiles only fire at low pressure.
        var mixture = _lavalandAtmos.GetTileMixture(wearer);
        // A null mixture passes as low pressure, and a pressure exactly equal to
        // MissileMaxPressure is still allowed.
        if (mixture != null && mixture.Pressure > ent.Comp.MissileMaxPressure)
        {
            _popup.PopupEntity(Loc.GetString("modsuit-sphere-missile-pressure"), wearer, wearer);
            _audio.PlayPvs(ent.Comp.MissileDryFireSound, wearer);
            return;
        }

        // Charge is taken before Handled is set, so a failed charge leaves the action unhandled
        // and no barrage is queued.
        if (!_modSuit.TryUseCharge(suit, ent.Comp.MissilePower))
        {
            _popup.PopupClient(Loc.GetString("modsuit-no-power"), wearer, wearer);
            return;
        }

        // Handled is set on both client and server so the predicted action is consumed. Only the
        // server queues missiles, because Update does nothing on the client.
        args.Handled = true;

        if (_net.IsClient)
            return;

        // With MissileCount 3, the first missile fires on the next server Update because
        // NextMissile is now, and the other two follow MissileInterval apart. The target is fixed
        // as map coordinates here, so every missile aims at the same point.
        ent.Comp.PendingMissiles = ent.Comp.MissileCount;
        ent.Comp.NextMissile = _timing.CurTime;
        ent.Comp.MissileTarget = _transform.ToMapCoordinates(args.Target);
    }

    [SubscribeLocalEvent]
    private void OnMissileHit(Entity<ModMiningMissileComponent> ent, ref ProjectileHitEvent args)
    {
        // Fauna take extra damage from mining missiles.
        if (HasComp<FaunaComponent>(args.Target))
            args.Damage *= ent.Comp.FaunaMultiplier;
    }

    [SubscribeLocalEvent]
    private void OnExplosionResistance(Entity<ModSphereFormComponent> ent, ref GetExplosionResistanceEvent args)
    {
        // Multiplies the existing coefficient. For example, 0.5 halves explosion damage. If the
        // module entity is gone, the coefficient is unchanged.
        if (TryComp<ModSphereTransformModuleComponent>(ent.Comp.Module, out var module))
            args.DamageCoefficient *= module.ExplosionCoefficient;
    }

    [SubscribeLocalEvent]
    private void OnFormStartup(Entity<ModSphereFormComponent> ent, ref ComponentStartup args)
    {
        // Recomputes CanMove so OnCanMove gets a chance to block walking as soon as the form
        // starts.
        _actionBlocker.UpdateCanMove(ent);
    }

    [SubscribeLocalEvent]
    private void OnFormShutdown(Entity<ModSphereFormComponent> ent, ref ComponentShutdown args)
    {
        // Once the component's life stage is past Running, OnCanMove stops cancelling, so this
        // refresh restores walking. It is skipped for entities being deleted.
        if (!TerminatingOrDeleted(ent))
            _actionBlocker.UpdateCanMove(ent);
    }

    [SubscribeLocalEvent]
    private void OnCanMove(Entity<ModSphereFormComponent> ent, ref UpdateCanMoveEvent args)
    {
        // The sphere is steered rather than walked while the form is live.
        if (ent.Comp.LifeStage <= ComponentLifeStage.Running)
            args.Cancel();
    }

    [SubscribeLocalEvent]
    private void OnTileFriction(Entity<ModSphereFormComponent> ent, ref TileFrictionEvent args)
    {
        // Zero tile friction keeps floor friction from damping the sphere's physics-driven motion.
        args.Modifier = 0f;
    }

    [SubscribeLocalEvent]
    private void OnSlipAttempt(Entity<ModSphereFormComponent> ent, ref SlipAttemptEvent args)
    {
        args.NoSlip = true;
    }

    [SubscribeLocalEvent]
    private void OnKnockdownAttempt(Entity<ModSphereFormComponent> ent, ref KnockDownAttemptEvent args)
    {
        // Only total stamina loss forces the form out.
        if (IsStaminaCrit(ent))
        {
            Deactivate(ent);
            return;
        }

        args.Cancelled = true;
    }

    [SubscribeLocalEvent]
    private void OnEnsnaredChanged(EntityUid uid, ModSphereFormComponent comp, EnsnaredChangedEvent args)
    {
        if (args.IsEnsnared)
            Deactivate((uid, comp));
    }

    private bool IsEnsnared(EntityUid uid)
    {
        return TryComp<EnsnareableComponent>(uid, out var ensnareable) && ensnareable.IsEnsnared;
    }

    /// <summary>
    /// Returns true if the stamina component is flagged critical or damage reaches a threshold
    /// scaled by any resistance. For example, CritThreshold 100 with multiplier 1.5 needs 150
    /// damage.
    /// </summary>
    private bool IsStaminaCrit(EntityUid uid)
    {
        if (!TryComp<StaminaComponent>(uid, out var stamina))
            return false;

        if (stamina.Critical)
            return true;

        var threshold = stamina.CritThreshold;
        if (TryComp<StamcritResistComponent>(uid, out var resist))
            threshold *= resist.Multiplier;

        return stamina.StaminaDamage >= threshold;
    }

    // The sphere form cannot interact with, use or hold things.
    [SubscribeLocalEvent]
    private void OnInteractionAttempt(Entity<ModSphereFormComponent> ent, ref InteractionAttemptEvent args)
    {
        // Only interactions aimed at a target are blocked; interactions without a target still go
        // through.
        if (args.Target != null)
            args.Cancelled = true;
    }

    [SubscribeLocalEvent]
    private void OnUseAttempt(Entity<ModSphereFormComponent> ent, ref UseAttemptEvent args)
    {
        args.Cancel();
    }

    [SubscribeLocalEvent]
    private void OnPickupAttempt(Entity<ModSphereFormComponent> ent, ref PickupAttemptEvent args)
    {
        args.Cancel();
    }

    [SubscribeLocalEvent]
    private void OnDropAttempt(Entity<ModSphereFormComponent> ent, ref DropAttemptEvent args)
    {
        args.Cancel();
    }

    [SubscribeLocalEvent]
    private void OnThrowAttempt(Entity<ModSphereFormComponent> ent, ref ThrowAttemptEvent args)
    {
        args.Cancel();
    }

    [SubscribeLocalEvent]
    private void OnAttackAttempt(Entity<ModSphereFormComponent> ent, ref AttackAttemptEvent args)
    {
        args.Cancel();
    }

    [SubscribeLocalEvent]
    private void OnMobStateChanged(Entity<ModSphereFormComponent> ent, ref MobStateChangedEvent args)
    {
        // The module performs the revert (which removes the form) once it is deactivated.
        if (args.NewMobState != MobState.Alive)
            Deactivate(ent);
    }

    [EventSubscription]
    private void OnSteer(ModSphereSteerEvent msg, EntitySessionEventArgs args)
    {
        // Steering applies to the sender's attached entity, and only while it has a form. The
        // offset comes from the client, so it is checked below.
        if (args.SenderSession.AttachedEntity is not { } uid ||
            !TryComp<ModSphereFormComponent>(uid, out var form))
        {
            return;
        }

        var offset = msg.Offset;
        // NaN or infinite components reset the whole offset to zero.
        if (!float.IsFinite(offset.X) || !float.IsFinite(offset.Y))
            offset = Vector2.Zero;

        // The comparison uses squared lengths. For example, (30,40) has length 50 and is scaled to
        // (9.6,12.8), which has length 16.
        if (offset.LengthSquared() > MaxSteerOffset * MaxSteerOffset)
            offset = offset.Normalized() * MaxSteerOffset;

        form.SteerOffset = offset;
        form.Thrusting = msg.Thrusting;
        Dirty(uid, form);
    }

    private void Deactivate(Entity<ModSphereFormComponent> ent)
    {
        // Asks the suit to turn the module off. Nothing happens during state application or when
        // the module, its ModModuleComponent or its suit cannot be found.
        if (!_timing.ApplyingState &&
            ent.Comp.Module is { } module &&
            TryComp<ModModuleComponent>(module, out var comp) &&
            _modSuit.TryGetModuleSuit(module, out var suit))
        {
            _modSuit.SetModuleActive(suit, (module, comp), false);
        }
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        if (_net.IsClient)
            return;

        // Drop the form once the wearer can no longer roll.
        _toDeactivate.Clear();
        var formQuery = EntityQueryEnumerator<ModSphereFormComponent>();
        while (formQuery.MoveNext(out var uid, out var comp))
        {
            // These are the activation checks plus incapacitation and stamina crit.
            if (_gravity.IsWeightless(uid) ||
                TryComp<BuckleComponent>(uid, out var buckle) && buckle.Buckled ||
                _mobState.IsIncapacitated(uid) ||
                IsStaminaCrit(uid) ||
                IsEnsnared(uid))
            {
                _toDeactivate.Add((uid, comp));
            }
        }

        foreach (var ent in _toDeactivate)
        {
            Deactivate(ent);
        }

        // Paced missile barrage.
        var now = _timing.CurTime;
        var query = EntityQueryEnumerator<ModSphereTransformModuleComponent>();
        while (query.MoveNext(out var uid, out var module))
        {
            if (module.PendingMissiles <= 0 || now < module.NextMissile)
                continue;

            // If the transformed owner is gone, the rest of the barrage is dropped instead of
            // being kept.
            if (!TryGetFormOwner((uid, module), out var owner))
            {
                module.PendingMissiles = 0;
                continue;
            }

            // At most one missile fires per module per Update. The next time counts from now, not
            // from the old NextMissile, so a late tick pushes later missiles back. The count drops
            // even if FireMissile then skips the shot.
            module.PendingMissiles--;
            module.NextMissile = now + module.MissileInterval;
            FireMissile((uid, module), owner);
        }
    }

    private bool TryGetFormOwner(Entity<ModSphereTransformModuleComponent> module, out EntityUid owner)
    {
        // The owner is valid only if FormOwner is set, still has a form, and that form points back
        // at this module.
        owner = default;
        if (module.Comp.FormOwner is not { } uid ||
            !TryComp<ModSphereFormComponent>(uid, out var form) ||
            form.Module != module.Owner)
        {
            return false;
        }

        owner = uid;
        return true;
    }

    /// <summary>
    /// Among mob-state entities within MissileHomingRange of the aim point, it skips the firer and
    /// mobs that are not alive and returns the one nearest the aim point. It returns null if none
    /// qualify. Because the comparison is strict, the first candidate found wins a tie.
    /// </summary>
    private EntityUid? FindHomingTarget(Entity<ModSphereTransformModuleComponent> ent, EntityUid owner)
    {
        EntityUid? closest = null;
        var closestSquared = float.MaxValue;

        _homingCandidates.Clear();
        _lookup.GetEntitiesInRange(ent.Comp.MissileTarget, ent.Comp.MissileHomingRange, _homingCandidates);

        foreach (var candidate in _homingCandidates)
        {
            if (candidate.Owner == owner || !_mobState.IsAlive(candidate, candidate.Comp))
                continue;

            var distance = (_transform.GetMapCoordinates(candidate).Position - ent.Comp.MissileTarget.Position).LengthSquared();
            if (distance >= closestSquared)
                continue;

            closest = candidate;
            closestSquared = distance;
        }

        return closest;
    }

    private void FireMissile(Entity<ModSphereTransformModuleComponent> ent, EntityUid owner)
    {
        // No missile is fired when the owner and the aim point are on different maps.
        var position = _transform.GetMapCoordinates(owner);
        if (position.MapId != ent.Comp.MissileTarget.MapId)
            return;

        var direction = ent.Comp.MissileTarget.Position - position.Position;
        // An aim point within 0.1 units of the owner gives no usable direction, so the shot is
        // skipped.
        if (direction.LengthSquared() < 0.01f)
            return;

        var projectile = Spawn(ent.Comp.MissileProjectile, position);
        // The missile inherits the owner's current map velocity, with the module as the gun and
        // the owner as the shooter.
        _gun.ShootProjectile(projectile, direction, _physics.GetMapLinearVelocity(owner), ent, owner, ent.Comp.MissileSpeed);

        // Homing is set only if the spawned prototype has HomingProjectileComponent and a live
        // target was found.
        if (TryComp<HomingProjectileComponent>(projectile, out var homing) && FindHomingTarget(ent, owner) is { } target)
        {
            homing.Target = target;
            Dirty(projectile, homing);
        }

        _audio.PlayPvs(ent.Comp.MissileSound, owner);
    }
}

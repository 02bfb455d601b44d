/*
 * Drives two modsuit gun modules. The dampener module puts a field component on its wearer. Each
 * physics step, before the solver runs, projectiles within the field's radius are slowed and
 * remember their original speed; they are held at the scaled speed and restored once they leave
 * the field. The shooting assistant module gives the wearer an action that cycles a firing mode.
 * The mode is mirrored onto a wearer component, and movement speed and held guns are then
 * refreshed so the event handlers below apply the mode's fire rate, spread, speed and damage
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.Actions;
using Content.Shared.Actions.Components;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Movement.Components;
using Content.Shared.Movement.Systems;
using Content.Shared.Popups;
using Content.Shared.Projectiles;
using Content.Shared.Wieldable;
using Content.Shared.Weapons.Ranged.Components;
using Content.Shared.Weapons.Ranged.Events;
using Content.Shared.Weapons.Ranged.Systems;
using Content.Shared._Trauma.Projectiles;
using Robust.Shared.Analyzers;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Localization;
using Robust.Shared.Maths;
using Robust.Shared.Physics;
using Robust.Shared.Physics.Components;
using Robust.Shared.Physics.Controllers;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Built as a VirtualController so UpdateBeforeSolve runs inside the physics step, letting velocity
/// changes take effect in the same solve.
/// </summary>
public sealed class ModGunModulesSystem : VirtualController
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly ActionContainerSystem _actionContainer = default!;
    [Dependency] private readonly EntityLookupSystem _lookup = default!;
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly MovementSpeedModifierSystem _movementSpeed = default!;
    [Dependency] private readonly SharedActionsSystem _actions = default!;
    [Dependency] private readonly SharedGunSystem _gun = default!;
    [Dependency] private readonly SharedHandsSystem _hands = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;

    /// <summary>
    /// Reused lookup buffer shared by every field, cleared before each field's query so results
    /// never carry over between fields.
    /// </summary>
    private readonly HashSet<Entity<ProjectileComponent>> _projectiles = new();
    /// <summary>
    /// Projectiles to release are gathered here and stripped only after the dampened-projectile
    /// enumeration has finished.
    /// </summary>
    private readonly List<EntityUid> _released = new();

    /// <summary>
    /// A projectile is captured within Radius but held until it is beyond Radius plus this slack.
    /// With radius 3 it is caught inside 3 m and released past 3.5 m.
    /// </summary>
    private const float FieldExitSlack = 0.5f;

    #region Dampener

    [SubscribeLocalEvent]
    private void OnDampenerActivated(Entity<ModProjectileDampenerModuleComponent> ent,
        ref ModModuleActivatedEvent args)
    {
        // While server state is being applied the field is left to the incoming state. A module
        // with no wearer creates nothing.
        if (_timing.ApplyingState || args.Wearer is not {} wearer)
            return;

        // Settings are copied onto the wearer so the update loop reads only the field. Module is
        // recorded so removal touches only fields that came from this module.
        var field = EnsureComp<ModDampenerFieldComponent>(wearer);
        field.Module = ent;
        field.Radius = ent.Comp.Radius;
        field.SpeedMultiplier = ent.Comp.SpeedMultiplier;
        field.DamageMultiplier = ent.Comp.DamageMultiplier;
        Dirty(wearer, field);
    }

    [SubscribeLocalEvent]
    private void OnDampenerDeactivated(Entity<ModProjectileDampenerModuleComponent> ent,
        ref ModModuleDeactivatedEvent args)
    {
        RemoveField(ent);
    }

    [SubscribeLocalEvent]
    private void OnDampenerWearerChanged(Entity<ModProjectileDampenerModuleComponent> ent,
        ref ModSuitWearerChangedEvent args)
    {
        // Only a field owned by this module is removed, so a field from another dampener on the
        // same wearer stays.
        if (args.OldWearer is {} oldWearer && TryComp<ModDampenerFieldComponent>(oldWearer, out var field) &&
            field.Module == ent.Owner)
        {
            RemCompDeferred(oldWearer, field);
        }
    }

    /// <summary>
    /// Scans every field in existence rather than one wearer, so the field is found even when the
    /// event does not name the wearer.
    /// </summary>
    private void RemoveField(EntityUid module)
    {
        if (_timing.ApplyingState)
            return;

        var query = EntityQueryEnumerator<ModDampenerFieldComponent>();
        while (query.MoveNext(out var uid, out var field))
        {
            if (field.Module == module)
                RemCompDeferred(uid, field);
        }
    }

    [SubscribeLocalEvent]
    private void OnDampenedHit(Entity<ModDampenedProjectileComponent> ent, ref ProjectileHitEvent args)
    {
        // Only projectiles still carrying the dampened component get this multiplier. Release
        // strips the component, so damage is cut only for hits landing while the projectile is
        // dampened.
        args.Damage *= ent.Comp.DamageMultiplier;
    }

    /// <inheritdoc/>
    public override void UpdateBeforeSolve(bool prediction, float frameTime)
    {
        base.UpdateBeforeSolve(prediction, frameTime);

        var fields = EntityQueryEnumerator<ModDampenerFieldComponent, TransformComponent>();
        while (fields.MoveNext(out var fieldUid, out var field, out var fieldXform))
        {
            _projectiles.Clear();
            // The lookup fills the buffer with projectile entities near the wearer's position.
            _lookup.GetEntitiesInRange(fieldXform.Coordinates, field.Radius, _projectiles,
                LookupFlags.All);

            foreach (var ent in _projectiles)
            {
                // Already-dampened projectiles are skipped so a second overlapping field cannot
                // slow them again or overwrite OriginalSpeed with an already reduced speed.
                // Projectiles inside containers and ones without physics are ignored too.
                if (HasComp<ModDampenedProjectileComponent>(ent) ||
                    _container.IsEntityInContainer(ent.Owner) ||
                    !TryComp<PhysicsComponent>(ent, out var physics))
                {
                    continue;
                }

                // During prediction only predicted bodies are changed, matching the same check in
                // the second pass.
                if (prediction && !physics.Predict)
                    continue;

                var speed = physics.LinearVelocity.Length();
                // Stationary or nearly stopped projectiles are not captured.
                if (speed < 0.01f)
                    continue;

                var dampened = EnsureComp<ModDampenedProjectileComponent>(ent);
                dampened.Field = fieldUid;
                // Stores the speed from before slowing. A 20 m/s bullet with multiplier 0.25
                // records 20 and is set to 5 m/s.
                dampened.OriginalSpeed = speed;
                dampened.DamageMultiplier = field.DamageMultiplier;
                Dirty(ent, dampened);

                PhysicsSystem.SetLinearVelocity(ent, physics.LinearVelocity * field.SpeedMultiplier, true,
                    true, null, physics);
            }
        }

        // Second pass: holds every dampened projectile at its target speed or releases it.
        _released.Clear();
        var dampenedQuery = EntityQueryEnumerator<ModDampenedProjectileComponent, PhysicsComponent, TransformComponent>();
        while (dampenedQuery.MoveNext(out var uid, out var dampened, out var physics, out var xform))
        {
            if (prediction && !physics.Predict)
                continue;

            var linear = physics.LinearVelocity;
            var speed = linear.Length();

            // Release happens when the owning field no longer exists or the projectile is beyond
            // radius plus slack. Direction is kept and the magnitude goes back to OriginalSpeed.
            // The speed check avoids dividing by zero; a stopped projectile is released without a
            // velocity change.
            if (!TryComp<ModDampenerFieldComponent>(dampened.Field, out var field) ||
                !TransformSystem.InRange(xform.Coordinates, Transform(dampened.Field).Coordinates,
                    field.Radius + FieldExitSlack))
            {
                if (speed > 0.001f)
                {
                    PhysicsSystem.SetLinearVelocity(uid, linear / speed * dampened.OriginalSpeed, true,
                        true, null, physics);
                }

                _released.Add(uid);
                continue;
            }

            // Scale the baseline speed while the bullet is still inside the field.
            var targetSpeed = dampened.OriginalSpeed * field.SpeedMultiplier;
            // Corrects the speed if something else changed it, with a 0.01 tolerance so it is not
            // rewritten every tick. For original 20 and multiplier 0.25 the target is 5, so a
            // speed of 5.2 is reset to 5.
            if (speed > 0.001f && MathF.Abs(speed - targetSpeed) > 0.01f)
            {
                PhysicsSystem.SetLinearVelocity(uid, linear / speed * targetSpeed, true, true, null,
                    physics);
            }
        }

        foreach (var uid in _released)
        {
            RemComp<ModDampenedProjectileComponent>(uid);
        }
    }

    #endregion

    #region Shooting assistant

    [SubscribeLocalEvent]
    private void OnAssistantMapInit(Entity<ModShootingAssistantModuleComponent> ent, ref MapInitEvent args)
    {
        // EnsureAction creates the cycle action if it is missing and stores it in
        // CycleActionEntity. Nothing else happens if that fails. The action shows the module as
        // its icon.
        if (!_actionContainer.EnsureAction(ent, ref ent.Comp.CycleActionEntity, ent.Comp.CycleAction))
            return;

        _actions.SetEntityIcon(ent.Comp.CycleActionEntity.Value, ent.Owner);
        Dirty(ent);
    }

    [SubscribeLocalEvent]
    private void OnAssistantWearerChanged(Entity<ModShootingAssistantModuleComponent> ent,
        ref ModSuitWearerChangedEvent args)
    {
        if (_timing.ApplyingState)
            return;

        if (args.OldWearer is {} oldWearer)
        {
            // The action is taken only from the old wearer if it is still attached to them. The
            // assistant bonuses are then stripped, and the action is granted to the new wearer.
            if (_actions.GetAction(ent.Comp.CycleActionEntity) is {} oldAction &&
                oldAction.Comp.AttachedEntity == oldWearer)
            {
                _actions.RemoveProvidedAction(oldWearer, ent, oldAction);
            }

            RemoveAssistant(ent, oldWearer);
        }

        if (args.NewWearer is {} newWearer &&
            _actions.GetAction(ent.Comp.CycleActionEntity) is {} action)
        {
            _actions.AddAction(newWearer, action, ent.Owner);
        }
    }

    [SubscribeLocalEvent]
    private void OnAssistantInstalled(Entity<ModShootingAssistantModuleComponent> ent,
        ref ModModuleInstalledEvent args)
    {
        // Covers a module installed into a suit that is already worn; the wearer gets the cycle
        // action immediately.
        if (_timing.ApplyingState ||
            !TryComp<ModSuitComponent>(args.Suit, out var suit) ||
            suit.Wearer is not {} wearer)
        {
            return;
        }

        if (_actions.GetAction(ent.Comp.CycleActionEntity) is {} action)
            _actions.AddAction(wearer, action, ent.Owner);
    }

    [SubscribeLocalEvent]
    private void OnAssistantRemoved(Entity<ModShootingAssistantModuleComponent> ent,
        ref ModModuleRemovedEvent args)
    {
        // The performer is taken from whoever the action is attached to, since the removal event
        // names no wearer.
        if (_timing.ApplyingState ||
            _actions.GetAction(ent.Comp.CycleActionEntity) is not {} action ||
            action.Comp.AttachedEntity is not {} performer)
        {
            return;
        }

        _actions.RemoveProvidedAction(performer, ent, action);
        RemoveAssistant(ent, performer);
    }

    [SubscribeLocalEvent]
    private void OnAssistantActivated(Entity<ModShootingAssistantModuleComponent> ent,
        ref ModModuleActivatedEvent args)
    {
        if (args.Wearer is {} wearer)
            ApplyAssistant(ent, wearer);
    }

    [SubscribeLocalEvent]
    private void OnAssistantDeactivated(Entity<ModShootingAssistantModuleComponent> ent,
        ref ModModuleDeactivatedEvent args)
    {
        if (args.Wearer is {} wearer)
            RemoveAssistant(ent, wearer);
    }

    [SubscribeLocalEvent]
    private void OnCycleMode(Entity<ModShootingAssistantModuleComponent> ent,
        ref ModShootingModeActionEvent args)
    {
        // Only the current wearer of the suit holding this module may cycle the mode.
        if (args.Handled ||
            !_modSuit.TryGetModuleSuit(ent, out var suit) ||
            suit.Comp.Wearer != args.Performer)
        {
            return;
        }

        args.Handled = true;
        // Cycle order is Off, then Stormtrooper, then Sharpshooter, then back to Off. Any other
        // value also goes to Off.
        ent.Comp.Mode = ent.Comp.Mode switch
        {
            ModShootingMode.Off => ModShootingMode.Stormtrooper,
            ModShootingMode.Stormtrooper => ModShootingMode.Sharpshooter,
            _ => ModShootingMode.Off,
        };
        Dirty(ent);
        // The localization key comes from the lowercase mode name, for example
        // modsuit-shooting-mode-sharpshooter.
        _popup.PopupClient(Loc.GetString($"modsuit-shooting-mode-{ent.Comp.Mode.ToString().ToLowerInvariant()}"),
            args.Performer, args.Performer);

        // An inactive module only stores the new mode; it reaches the wearer when the module is
        // next activated.
        if (TryComp<ModModuleComponent>(ent, out var module) && module.Active)
            ApplyAssistant(ent, args.Performer);
    }

    private void ApplyAssistant(Entity<ModShootingAssistantModuleComponent> ent,
        EntityUid wearer)
    {
        if (_timing.ApplyingState)
            return;

        // Mode is copied to the wearer before the refresh, so the refresh handlers read the new
        // value.
        var assistant = EnsureComp<ModShootingAssistantComponent>(wearer);
        assistant.Module = ent;
        assistant.Mode = ent.Comp.Mode;
        Dirty(wearer, assistant);
        RefreshShooter(wearer);
    }

    private void RemoveAssistant(Entity<ModShootingAssistantModuleComponent> ent,
        EntityUid wearer)
    {
        if (_timing.ApplyingState ||
            TerminatingOrDeleted(wearer) ||
            !TryComp<ModShootingAssistantComponent>(wearer, out var assistant) ||
            assistant.Module != ent.Owner)
        {
            return;
        }

        // Mode is set to Off before refreshing, so both modifier handlers add nothing. Removal is
        // deferred, so the component is still present during that refresh.
        assistant.Mode = ModShootingMode.Off;
        RefreshShooter(wearer);
        RemCompDeferred(wearer, assistant);
    }

    private void RefreshShooter(EntityUid wearer)
    {
        // Triggers OnAssistantSpeed, then refreshes every held gun with the wearer as holder,
        // which triggers OnAssistantGunRefresh.
        _movementSpeed.RefreshMovementSpeedModifiers(wearer);

        foreach (var held in _hands.EnumerateHeld(wearer))
        {
            if (TryComp<GunComponent>(held, out var gun))
                _gun.RefreshModifiers((held, gun), wearer);
        }
    }

    /// <summary>
    /// Runs after the wieldable system, so these changes apply on top of its modifiers.
    /// </summary>
    [SubscribeLocalEvent(after: new[] { typeof(SharedWieldableSystem) })]
    private void OnAssistantGunRefresh(Entity<GunComponent> ent, ref GunRefreshModifiersEvent args)
    {
        // The assistant is looked up on the gun's holder, so a gun not held by an assisted wearer
        // is unchanged.
        if (!TryComp<ModShootingAssistantComponent>(ent.Comp.Holder, out var assistant) ||
            !TryComp<ModShootingAssistantModuleComponent>(assistant.Module, out var module))
        {
            return;
        }

        switch (assistant.Mode)
        {
            case ModShootingMode.Stormtrooper:
                // Stormtrooper multiplies fire rate and adds degrees of spread to both minimum and
                // maximum angle.
                args.FireRate *= module.StormtrooperFireRate;
                args.MinAngle += Angle.FromDegrees(module.StormtrooperMinSpread);
                args.MaxAngle += Angle.FromDegrees(module.StormtrooperMaxSpread);
                break;

            case ModShootingMode.Sharpshooter:
                // Sharpshooter scales spread and spread growth by one multiplier and scales
                // projectile speed.
                args.MinAngle *= module.SharpshooterSpreadMultiplier;
                args.MaxAngle *= module.SharpshooterSpreadMultiplier;
                args.AngleIncrease *= module.SharpshooterSpreadMultiplier;
                args.ProjectileSpeed *= module.SharpshooterProjectileSpeed;
                break;
        }
    }

    [SubscribeLocalEvent]
    private void OnAssistantSpeed(Entity<ModShootingAssistantComponent> ent,
        ref RefreshMovementSpeedModifiersEvent args)
    {
        if (ent.Comp.Mode != ModShootingMode.Sharpshooter ||
            !TryComp<ModShootingAssistantModuleComponent>(ent.Comp.Module, out var module))
        {
            return;
        }

        // The same multiplier is applied to both walking and sprinting speed.
        args.ModifySpeed(module.SharpshooterMoveSpeed, module.SharpshooterMoveSpeed);
    }

    [SubscribeLocalEvent]
    private void OnPlayerShot(ref PlayerShotProjectileEvent args)
    {
        if (!TryComp<ModShootingAssistantComponent>(args.User, out var assistant) ||
            assistant.Mode != ModShootingMode.Sharpshooter ||
            !TryComp<ModShootingAssistantModuleComponent>(assistant.Module, out var module) ||
            !TryComp<ProjectileComponent>(args.Projectile, out var projectile))
        {
            return;
        }

        // Sharpshooter damage is multiplied once, on each projectile as it is fired by an assisted
        // user.
        projectile.Damage *= module.SharpshooterDamage;
    }

    #endregion
}

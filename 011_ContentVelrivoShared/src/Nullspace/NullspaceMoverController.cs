/*
 * Turns each nullspace player's held move buttons into a physics velocity on every tick. Buttons
 * are read only while the player's map has a start time and the player is not frozen. A sprint
 * request then updates stamina and exhaustion, and the component is dirtied when either changes. A
 * target velocity is built relative to the smoothed facing. The body's current velocity is then
 * eased toward that target by exponential damping.
 */
using System;
using System.Numerics;
using Content.Shared.Friction;
using Content.Shared.Movement.Components;
using Content.Shared.Movement.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Physics.Components;
using Robust.Shared.Physics.Controllers;
using Robust.Shared.Physics.Systems;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.Nullspace;

/// <summary>
/// Deliberately minimal mover. A plain velocity-lerp gives instant-feeling response
/// with no stacked motion to fight.
/// </summary>
public sealed class NullspaceMoverController : VirtualController
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly SharedNullspaceSystem _nullspace = default!;

    public override void Initialize()
    {
        // Registers this controller to update after TileFrictionController, so the velocity
        // written here is set after friction has run in the same step.
        UpdatesAfter.Add(typeof(TileFrictionController));
        base.Initialize();
    }

    public override void UpdateBeforeSolve(bool prediction, float frameTime)
    {
        base.UpdateBeforeSolve(prediction, frameTime);

        var query = EntityQueryEnumerator<NullspacePlayerComponent, InputMoverComponent, PhysicsComponent>();
        while (query.MoveNext(out var uid, out var player, out var mover, out var body))
        {
            // While predicting, bodies not flagged for prediction are left alone and take their
            // state from the server.
            if (prediction && !body.Predict)
                continue;

            Move((uid, player), mover, body, frameTime);
        }
    }

    private void Move(Entity<NullspacePlayerComponent> ent, InputMoverComponent mover, PhysicsComponent body, float frameTime)
    {
        var player = ent.Comp;

        // input only counts on a nullspace map whose round has started
        var active = _nullspace.TryGetMap(ent, out var map) && map.Comp.StartTime != null;

        var buttons = mover.HeldMoveButtons;

        var x = 0;
        var y = 0;
        if (active && !player.Frozen)
        {
            if ((buttons & MoveButtons.Up) != 0) y++;
            if ((buttons & MoveButtons.Down) != 0) y--;
            if ((buttons & MoveButtons.Right) != 0) x++;
            if ((buttons & MoveButtons.Left) != 0) x--;
        }

        var wishing = x != 0 || y != 0;
        // Sprint uses the Walk button. It needs some movement and no backward component, so
        // forward and strafing can sprint but backpedalling cannot.
        var wishSprint = (buttons & MoveButtons.Walk) != 0 && wishing && y >= 0;

        var stamina = player.Stamina;
        var exhausted = player.Exhausted;
        // Exhaustion has hysteresis. Once stamina hits 0, sprinting stays locked until stamina
        // climbs back to ExhaustedUntil. From 0, standing still at 0.25 per second reaches 0.3 in
        // 1.2 s.
        if (exhausted && stamina >= NullspaceParams.ExhaustedUntil)
            exhausted = false;

        var sprinting = wishSprint && !exhausted && stamina > 0;
        if (sprinting)
        {
            stamina = MathF.Max(0, stamina - NullspaceParams.StaminaDrain * frameTime);
            if (stamina <= 0)
                exhausted = true;
        }
        else if (active)
        {
            // Stamina only regenerates on an active map, and faster when standing still than when
            // moving. It is capped at 1.
            var regen = wishing ? NullspaceParams.StaminaRegenMoving : NullspaceParams.StaminaRegenStill;
            stamina = MathF.Min(1f, stamina + regen * frameTime);
        }

        // Dirties the component only on an actual change, so an unchanged tick adds no network
        // update.
        if (stamina != player.Stamina || exhausted != player.Exhausted || sprinting != player.Sprinting)
        {
            player.Stamina = stamina;
            player.Exhausted = exhausted;
            player.Sprinting = sprinting;
            Dirty(ent);
        }

        // Movement reads facing, smoothed halfway between the previous and current yaw.
        var aimYaw = Angle.Lerp(player.PrevYaw, player.Yaw, 0.5f);
        // PrevYaw advances only on the first prediction of a tick, so re-predicted ticks smooth
        // between the same two yaws.
        if (_timing.IsFirstTimePredicted)
            player.PrevYaw = player.Yaw;

        var target = Vector2.Zero;
        if (wishing)
        {
            var speed = sprinting ? NullspaceParams.Sprint : exhausted ? NullspaceParams.ExhaustedWalk : NullspaceParams.Walk;
            var facing = aimYaw.RotateVec(Vector2.UnitY);
            // The strafe vector is facing turned a quarter turn clockwise: facing (0,1) gives
            // strafe (1,0).
            var strafe = new Vector2(facing.Y, -facing.X);
            // Normalising keeps diagonals at full speed rather than about 1.41 times it. Dividing
            // by Cell turns walking's 2 into 0.8.
            target = Vector2.Normalize(facing * y + strafe * x) * (speed / NullspaceParams.Cell);
        }

        var velocity = body.LinearVelocity;
        // Closes a fixed fraction of the gap per tick, 1 - e^(-MoveDamp·dt), which depends on
        // frame time rather than tick count. At 60 Hz that is about 15%.
        velocity += (target - velocity) * (1f - MathF.Exp(-NullspaceParams.MoveDamp * frameTime));
        // Snaps speeds below 0.001 to zero so a released player comes to rest instead of creeping.
        if (velocity.LengthSquared() < 1e-6f)
            velocity = Vector2.Zero;

        PhysicsSystem.SetLinearVelocity(ent, velocity, body: body);
    }
}

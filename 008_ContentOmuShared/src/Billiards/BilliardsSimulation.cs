using System.Numerics;
using Robust.Shared.Random;

namespace Content.Omu.Shared.Billiards;

/// <summary>
///     Deterministic table physics for a single strike.
/// </summary>
public sealed class BilliardsSimulation
{
    /// <summary>
    /// Index 0 is the cue ball and indices 1 to 15 are racked.
    /// </summary>
    public const int BallCount = 16;

    public const int CueBall = 0;
    public const float Length = 2.0f;
    public const float Width = 1.0f;
    public const float BallRadius = 0.03125f;
    public const float MaxSpeed = 5.0f;

    /// <summary>The longest a strike runs before every ball is stopped.</summary>
    public const float MaxSeconds = MaxSteps * StepSeconds;

    public static readonly Vector2 HeadSpot = new(Length / 4, Width / 2);
    public static readonly Vector2 FootSpot = new(Length * 3 / 4, Width / 2);

    // Pockets sit at the four corners and in the middle of both long rails.
    private const float CornerPocketRadius = 0.07f;
    private const float SidePocketRadius = 0.05f;

    private static readonly (Vector2 Point, float Radius)[] Pockets =
    [
        (new Vector2(0, 0), CornerPocketRadius),
        (new Vector2(Length / 2, 0), SidePocketRadius),
        (new Vector2(Length, 0), CornerPocketRadius),
        (new Vector2(0, Width), CornerPocketRadius),
        (new Vector2(Length / 2, Width), SidePocketRadius),
        (new Vector2(Length, Width), CornerPocketRadius),
    ];

    // Two balls touch once their centres are this close.
    private const float Reach = BallRadius * 2;

    /// <summary>
    /// 240 fixed steps per second, so the outcome does not depend on frame rate.
    /// </summary>
    private const float StepSeconds = 1f / 240;
    private const int MaxSteps = 4800;
    private const float RollingDeceleration = 0.12f;
    private const float Drag = 0.3f;
    private const float StopSpeed = 0.01f;
    private const float CushionBounce = 0.75f;
    private const float BallBounce = 0.96f;

    private const float RackSpacing = 0.0635f;
    /// <summary>
    /// About RackSpacing * sqrt(3) / 2, so each row nests into the gaps of the row before.
    /// </summary>
    private const float RackRowSpacing = 0.054992612f;
    /// <summary>
    /// RackSpacing leaves a 0.001 gap between neighbours, about twice this, so jitter brings them
    /// at most to roughly touching.
    /// </summary>
    private const float RackJitter = 0.000500001f;
    private const int RackRows = 5;
    private static readonly int[] RackOrder = [1, 10, 3, 11, 8, 5, 2, 13, 14, 6, 12, 7, 15, 4, 9];

    private int _steps;
    private bool _moving;

    public readonly Vector2[] Positions = new Vector2[BallCount];
    public readonly bool[] Pocketed = new bool[BallCount];
    // Balls in the order they dropped into a pocket during this strike.
    public readonly List<int> PocketOrder = [];
    private readonly Vector2[] _velocities = new Vector2[BallCount];

    public BilliardsSimulation(IReadOnlyList<BilliardsBall> balls, Vector2 cueVelocity)
    {
        // balls needs at least BallCount entries, indexed the same way as Positions.
        for (var i = 0; i < BallCount; i++)
        {
            Positions[i] = balls[i].Position;
            Pocketed[i] = balls[i].Pocketed;
        }

        _velocities[CueBall] = cueVelocity;
        // A still or pocketed cue ball leaves nothing moving, so stepping does nothing.
        _moving = cueVelocity != Vector2.Zero && !Pocketed[CueBall];
    }

    /// <summary>Contacts with balls, cushions and pockets during the strike.</summary>
    public int Contacts { get; private set; }

    /// <summary>Contacts made by the cue ball.</summary>
    public int CueContacts { get; private set; }

    /// <summary>Time covered so far on <see cref="StepSeconds" /> boundaries.</summary>
    public float Elapsed => _steps * StepSeconds;

    /// <summary>
    ///     Cue ball on the head spot and the other balls in a slightly jittered triangle starting at the foot spot.
    /// </summary>
    public static List<BilliardsBall> Rack(Random random)
    {
        var balls = new BilliardsBall[BallCount];
        balls[CueBall] = new(HeadSpot, false);

        var seat = 0;
        // Rows of 1 to 5 seats fill all 15 RackOrder entries, so every index from 1 to 15 is set.
        for (var row = 0; row < RackRows; row++)
        {
            for (var offset = 0; offset <= row; offset++)
            {
                // Jitter is drawn per seat in a fixed order, so the same seeded Random gives the
                // same rack.
                var jitter = random.NextPolarVector2(0f, RackJitter);
                {
                    // The apex sits on the foot spot, and rows grow towards the rail at X =
                    // Length, centred on its Y.
                    var position = new Vector2(row * RackRowSpacing, (offset - row / 2f) * RackSpacing);
                    balls[RackOrder[seat++]] = new(FootSpot + position + jitter, false);
                }
            }
        }

        return balls.ToList();
    }

    /// <summary>Whether a placed cue ball is clear of pockets, rails and balls on <paramref name="balls" />.</summary>
    public static bool CanPlace(IReadOnlyList<BilliardsBall> balls, Vector2 spot)
    {
        if (spot.X < BallRadius
            || spot.X > Length - BallRadius
            || spot.Y < BallRadius
            || spot.Y > Width - BallRadius)
        {
            return false;
        }

        foreach (var (point, radius) in Pockets)
        {
            if (Vector2.DistanceSquared(spot, point) < radius * radius)
            {
                return false;
            }
        }

        // Starts at 1 so the cue ball's own old position never blocks the spot.
        for (var ball = 1; ball < balls.Count; ball++)
        {
            if (!balls[ball].Pocketed && Vector2.DistanceSquared(balls[ball].Position, spot) < Reach * Reach)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>Nearest clear spot to <paramref name="spot" />, walking out across the table from there.</summary>
    public static Vector2 FreeSpot(IReadOnlyList<BilliardsBall> balls, Vector2 spot)
    {
        // Tries the spot itself, then up and down in RackSpacing steps, up to 7 steps or 0.4445
        // either side.
        for (var step = 0; step <= RackRows + 2; step++)
        {
            var up = spot + new Vector2(0, step * RackSpacing);
            if (IsFree(balls, up))
            {
                return up;
            }

            var down = spot - new Vector2(0, step * RackSpacing);
            if (IsFree(balls, down))
            {
                return down;
            }
        }

        // Returns the spot unchanged when nothing nearby is clear.
        return spot;
    }

    /// <summary>Steps the strike forward up to <paramref name="seconds" /> or until every ball has stopped.</summary>
    public void AdvanceTo(float seconds)
    {
        // Only whole steps run, ending on the last boundary at or before seconds, and an earlier
        // time does nothing. Example: 0.01 runs 2 steps, 0.00833 s.
        while (_moving && Elapsed + StepSeconds <= seconds)
        {
            Step();
        }
    }

    /// <summary>Runs the strike out completely, for working out where it comes to rest without animating it.</summary>
    public void Finish()
    {
        while (_moving)
        {
            Step();
        }
    }

    private static bool IsFree(IReadOnlyList<BilliardsBall> balls, Vector2 spot)
    {
        foreach (var ball in balls)
        {
            // Clearance is RackSpacing from every unpocketed ball, the cue ball included. Rails
            // and pockets are not checked here.
            var radius = RackSpacing;
            if (!ball.Pocketed && Vector2.DistanceSquared(ball.Position, spot) < radius * radius)
            {
                return false;
            }
        }

        return true;
    }

    private void Step()
    {
        _steps++;

        for (var ball = 0; ball < BallCount; ball++)
        {
            if (!Pocketed[ball])
            {
                Roll(ball);
            }
        }

        // Pairs are resolved in index order after every ball has rolled. Keep this order so
        // results repeat.
        for (var first = 0; first < BallCount; first++)
        {
            if (!Pocketed[first])
            {
                for (var second = first + 1; second < BallCount; second++)
                {
                    if (!Pocketed[second])
                    {
                        Collide(first, second);
                    }
                }
            }
        }

        _moving = false;
        for (var ball = 0; ball < BallCount; ball++)
        {
            // At MaxSteps, 4800 steps or 20 seconds, every ball is stopped, so Finish always ends.
            if (_steps >= MaxSteps)
            {
                _velocities[ball] = Vector2.Zero;
            }

            _moving |= _velocities[ball] != Vector2.Zero;
        }
    }

    private void Roll(int ball)
    {
        var velocity = _velocities[ball];
        var speed = velocity.Length();
        // Stopped balls neither drop into pockets nor meet cushions. Only Collide can set them
        // moving again.
        if (speed == 0)
        {
            return;
        }

        // Without the second term speed only ever falls by a fixed RollingDeceleration per second, which reads as a
        // ball gliding and then stopping dead rather than at the same ratio of speed every instant.
        var next = Positions[ball] + velocity * StepSeconds;
        // Example: at speed 5 one step removes (0.12 + 0.3 * 5) / 240 = 0.00675. Below StopSpeed
        // the ball is stopped outright.
        var slowed = speed - (RollingDeceleration + Drag * speed) * StepSeconds;
        velocity = slowed < StopSpeed ? Vector2.Zero : velocity * (slowed / speed);

        foreach (var (point, radius) in Pockets)
        {
            // Tested on the unclamped next position against the pocket radius alone. The ball
            // snaps to the pocket centre and the drop counts as a contact.
            if (Vector2.DistanceSquared(next, point) < radius * radius)
            {
                Positions[ball] = point;
                Pocketed[ball] = true;
                PocketOrder.Add(ball);
                _velocities[ball] = Vector2.Zero;
                Touch(ball);
                return;
            }
        }

        // Cushions return only CushionBounce of the speed, which keeps shots dying on the rails rather than bouncing
        // forever. A ball already heading away from a rail is only clamped back inside it rather than reflected again.
        if (next.X < BallRadius && velocity.X < 0 || next.X > Length - BallRadius && velocity.X > 0)
        {
            velocity.X *= -CushionBounce;
            Touch(ball);
        }

        if (next.Y < BallRadius && velocity.Y < 0 || next.Y > Width - BallRadius && velocity.Y > 0)
        {
            velocity.Y *= -CushionBounce;
            Touch(ball);
        }

        next.X = Math.Clamp(next.X, BallRadius, Length - BallRadius);
        next.Y = Math.Clamp(next.Y, BallRadius, Width - BallRadius);

        Positions[ball] = next;
        _velocities[ball] = velocity;
    }

    /// <summary>How far into the past a swept overlap is just touching, capped at the step that caused it.</summary>
    private static float ImpactRewind(Vector2 delta, Vector2 approach)
    {
        var speedSquared = approach.LengthSquared();
        var approaching = Vector2.Dot(delta, approach);
        // There is no rewind when the balls are not closing, so an overlap that is already
        // separating is only pushed apart.
        if (speedSquared == 0f || approaching >= 0f)
        {
            return 0f;
        }

        // |delta - approach * t| == Reach, taking the root that lies in the past.
        var discriminant = MathF.Sqrt(approaching * approaching - speedSquared * (delta.LengthSquared() - Reach * Reach));
        // Solves |delta - approach * t| == Reach for the root in the past. Example: centres 0.06
        // apart closing at 1 per second give (-0.06 + 0.0625) / 1 = 0.0025 s, which puts them
        // 0.0625 apart.
        return MathF.Min((approaching + discriminant) / speedSquared, StepSeconds);
    }

    private void Collide(int first, int second)
    {
        var delta = Positions[second] - Positions[first];
        if (delta.LengthSquared() >= Reach * Reach)
        {
            return;
        }

        var approach = _velocities[second] - _velocities[first];
        var rewind = ImpactRewind(delta, approach);

        // Both balls are moved back to the moment they would have first been a ball apart, their velocities exchange
        // along the line of centres, and time is walked forward again.
        Positions[first] -= _velocities[first] * rewind;
        Positions[second] -= _velocities[second] * rewind;

        delta = Positions[second] - Positions[first];
        var distance = delta.Length();
        // Coincident centres fall back to UnitX so there is never a division by zero.
        var normal = distance > 0 ? delta / distance : Vector2.UnitX;

        // Removes any overlap the capped rewind left behind, split evenly so neither ball is
        // favoured.
        var push = MathF.Max(Reach - distance, 0f);
        Positions[first] -= normal * (push / 2);
        Positions[second] += normal * (push / 2);

        var velocity = -Vector2.Dot(approach, normal);
        if (velocity > 0)
        {
            // Equal masses with restitution BallBounce. Example: a ball moving at 1 along the
            // normal into a resting ball is left at 0.02 and the other leaves at 0.98.
            var transfer = normal * (velocity * (1 + BallBounce) / 2);
            _velocities[first] -= transfer;
            _velocities[second] += transfer;
            // Counted once per collision and only for first. The cue ball has the lowest index, so
            // its hits on other balls always reach CueContacts.
            Touch(first);
        }

        // Replays the rewound time with the new velocities so the step still covers its full
        // length.
        Positions[first] += _velocities[first] * rewind;
        Positions[second] += _velocities[second] * rewind;
    }

    private void Touch(int ball)
    {
        Contacts++;
        if (ball == CueBall)
        {
            CueContacts++;
        }
    }
}

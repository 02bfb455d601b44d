using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Content.Omu.Shared.Billiards;
using Content.Shared.Trigger.Components;
using Content.Shared.Trigger.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Omu.Server.Billiards;

/// <summary>
///     Server half of the billiards tables. Lands the simulation's answer once a shot has
///     played itself out, and runs the mode's turn order on top of it.
/// </summary>
public sealed class BilliardsTableSystem : SharedBilliardsTableSystem
{
    [Dependency] private readonly SharedTransformSystem _transform = default!;
    [Dependency] private readonly TriggerSystem _trigger = default!;

    /// <summary>
    /// The eight belongs to neither group. Solids covers bits 1 to 7 (balls 1 to 7), Stripes covers
    /// bits 9 to 15, and bit 0 is the cue ball.
    /// </summary>
    private const int EightBall = 8;
    private const int Solids = 0b_0000_1111_1110;
    private const int Stripes = 0b1111_1110_0000_0000;

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        var query = EntityQueryEnumerator<BilliardsTableComponent>();
        while (query.MoveNext(out var uid, out var table))
        {
            // ResolveShot clears ShotEnd, so each shot is resolved exactly once.
            if (table.ShotEnd is { } end && Timing.CurTime >= end)
                ResolveShot((uid, table));
        }
    }

    protected override float ShotSeconds(BilliardsTableComponent table)
    {
        // ResolveShot replays from these same balls and velocity to land the final layout.
        var simulation = new BilliardsSimulation(table.Balls, table.ShotVelocity);
        simulation.Finish();
        return simulation.Elapsed;
    }

    private static int PocketedMask(BilliardsTableComponent table)
    {
        var mask = 0;
        // Starts at 1 so the cue ball never sets a bit; ball n sets bit n.
        for (var ball = 1; ball < table.Balls.Count; ball++)
        {
            if (table.Balls[ball].Pocketed)
                mask |= 1 << ball;
        }

        return mask;
    }

    /// <summary>
    ///     Solids is the low byte of the word, stripes the high; zero once nothing has been
    ///     allocated, so no ball counts towards anyone yet.
    /// </summary>
    private static int GroupMask(BilliardsTableComponent table, int player)
    {
        if (table.SolidsPlayer < 0)
            return 0;

        return player == table.SolidsPlayer ? Solids : Stripes;
    }

    private static void CountGroups(BilliardsTableComponent table)
    {
        var pocketed = PocketedMask(table);

        for (var i = 0; i < table.Players.Count; i++)
        {
            // Score is how many of the player's own group are down, and zero for everyone before
            // groups are allocated.
            var score = BitOperations.PopCount((uint) (GroupMask(table, i) & pocketed));
            table.Players[i] = table.Players[i] with { Score = score };
        }
    }

    /// <summary>
    ///     The index holding the highest score, or -1 while nobody is clear of the rest.
    /// </summary>
    private static int Leader(BilliardsTableComponent table)
    {
        var best = -1;
        var tied = false;

        for (var i = 0; i < table.Players.Count; i++)
        {
            if (best < 0 || table.Players[i].Score > table.Players[best].Score)
            {
                best = i;
                // A new best clears any tie below it; only an equal top score gives -1, as does an
                // empty player list.
                tied = false;
            }
            else if (table.Players[i].Score == table.Players[best].Score)
            {
                tied = true;
            }
        }

        return tied ? -1 : best;
    }

    private void ResolveShot(Entity<BilliardsTableComponent> ent)
    {
        var table = ent.Comp;
        var simulation = new BilliardsSimulation(table.Balls, table.ShotVelocity);
        simulation.Finish();

        // Ball 0 is the cue ball, which is handed to you rather than counted.
        var sunk = simulation.PocketOrder.Where(ball => ball != BilliardsSimulation.CueBall).ToList();

        // Expects all sixteen balls. The positions are stored before the cue ball is respotted so
        // that FreeSpot sees where the others came to rest.
        for (var ball = 0; ball < BilliardsSimulation.BallCount; ball++)
            table.Balls[ball] = new BilliardsBall(simulation.Positions[ball], simulation.Pocketed[ball]);

        var scratched = simulation.Pocketed[BilliardsSimulation.CueBall];
        // Read before clearing, because the mode rules still need to know this shot was the break.
        var breaking = table.AwaitingBreak;
        table.AwaitingBreak = false;

        if (scratched)
        {
            var spot = BilliardsSimulation.FreeSpot(table.Balls, BilliardsSimulation.HeadSpot);
            table.Balls[BilliardsSimulation.CueBall] = new BilliardsBall(spot, false);
            table.BallInHand = true;
        }

        table.ShotStart = null;
        table.ShotEnd = null;
        table.LastActivity = Timing.CurTime;

        // A timed item loaded as the ball is ejected and set off once it is pocketed.
        if (scratched
            && ItemSlots.GetItemOrNull(ent, table.BallSlot) is { } cube
            && TryComp<TimerTriggerComponent>(cube, out var timer)
            && ItemSlots.TryEject(ent, table.BallSlot, null, out _, null, false, true))
        {
            // The item is only dropped beside the shooter if they still exist; Shooter is cleared
            // just below.
            if (Exists(table.Shooter))
                _transform.DropNextTo(cube, table.Shooter.Value);

            _trigger.Trigger(cube, Exists(table.Loader) ? table.Loader : null, timer.KeyOut);
        }

        table.Shooter = null;

        // With no seated shooter, as in time attack, nothing is scored and the turn is not passed;
        // only a scratch is announced.
        var solo = table.Mode == BilliardsMode.TimeAttack
            || table.Turn >= table.Players.Count;

        if (solo)
        {
            if (scratched)
                Popup.PopupEntity(Loc.GetString("billiards-popup-scratch-anyone"), ent);

            Dirty(ent);
            return;
        }

        var shooter = table.Players[table.Turn].Name;
        // Fewest shots ends the round on a scratch itself, so the generic scratch popup is
        // skipped.
        if (scratched && table.Mode != BilliardsMode.FewestShots)
            Popup.PopupEntity(Loc.GetString("billiards-popup-scratch", ("player", shooter)), ent);
        else if (sunk.Count > 0)
            Popup.PopupEntity(Loc.GetString("billiards-popup-sunk", ("player", shooter), ("count", sunk.Count)), ent);

        switch (table.Mode)
        {
            case BilliardsMode.Casual:
                ScoreCasual(ent, sunk.Count);
                break;

            case BilliardsMode.SolidsStripes:
                ScoreSolidsStripes(ent, sunk, scratched, breaking);
                break;

            case BilliardsMode.Killer:
                ScoreKiller(ent, sunk.Count, scratched, breaking);
                break;

            case BilliardsMode.FewestShots:
                ScoreFewestShots(ent, scratched);
                break;
        }

        Dirty(ent);
    }

    // ---------------------------------------------------------------------
    //  Mode rules
    // ---------------------------------------------------------------------

    private void ScoreCasual(Entity<BilliardsTableComponent> ent, int sunk)
    {
        var table = ent.Comp;
        var player = table.Players[table.Turn];
        table.Players[table.Turn] = player with { Score = player.Score + sunk };

        // On a cleared table, a tie for the top score finishes with no winner (-1).
        if (SharedBilliardsTableSystem.ObjectBallsLeft(table) == 0)
            Finish(ent, Leader(table), null);
        else
            SharedBilliardsTableSystem.AdvanceTurn(table);
    }

    private void ScoreSolidsStripes(Entity<BilliardsTableComponent> ent,
        List<int> sunk,
        bool scratched,
        bool breaking)
    {
        var table = ent.Comp;

        // The eight ball is thrown back on the spot rather than going away.
        if (breaking && sunk.Remove(EightBall))
        {
            var spot = BilliardsSimulation.FreeSpot(table.Balls, BilliardsSimulation.FootSpot);
            table.Balls[EightBall] = new BilliardsBall(spot, false);
            Popup.PopupEntity(Loc.GetString("billiards-popup-eight-spotted"), ent);
        }

        // On a break the eight was already removed from sunk, so a spotted eight never sets bit 8
        // here.
        var mask = sunk.Aggregate(0, static (acc, ball) => acc | (1 << ball));
        var turn = table.Turn;
        // -1 finishes with no winner when the black is decided outside a two-player game.
        var opponent = table.Players.Count == 2 ? 1 - turn : -1;

        // The black goes last, and only wins for someone whose balls are all down.
        if (sunk.Contains(EightBall))
        {
            var group = GroupMask(table, turn);
            // Own balls sunk on this same shot are masked out, so the group must be down before
            // the black goes. For example, ball 7 dropping with the eight is not clean.
            var pocketed = PocketedMask(table) & ~mask;
            var clean = group != 0 && (group & ~pocketed) == 0;

            if (!clean)
                Popup.PopupEntity(Loc.GetString("billiards-popup-early-eight", ("player", table.Players[turn].Name)),
                    ent);

            CountGroups(table);
            // A scratch on the black loses even with the group cleared.
            Finish(ent, clean && !scratched ? turn : opponent, null);
            return;
        }

        // The first group anyone pockets on a clean shot decides who plays what.
        if (table.SolidsPlayer < 0 && !scratched && sunk.Count > 0)
        {
            // sunk[0] is the first non-cue ball to drop; it cannot be the eight here, since that
            // case returned above.
            var solids = sunk[0] < EightBall;
            // Assumes the two players sit at indexes 0 and 1.
            table.SolidsPlayer = solids ? turn : 1 - turn;

            var loc = solids ? "billiards-popup-solids" : "billiards-popup-stripes";
            Popup.PopupEntity(Loc.GetString(loc, ("player", table.Players[turn].Name)), ent);
        }

        // Runs after allocation, so a group claimed on this shot already counts and its claimer
        // keeps the table.
        CountGroups(table);

        // Keep the table on a clean shot at your own group; anything else hands it over.
        if (scratched || (mask & GroupMask(table, turn)) == 0)
            AdvanceTurn(table);
    }

    private void ScoreKiller(Entity<BilliardsTableComponent> ent, int sunk, bool scratched, bool breaking)
    {
        var table = ent.Comp;
        var player = table.Players[table.Turn];
        // Score holds lives in this mode, floored at zero. A dry break costs nothing, but a
        // scratch on the break still does.
        var lives = player.Score;

        // A scratch or a dry shot takes a life off whoever took it.
        if (scratched || (sunk == 0 && !breaking))
        {
            lives = Math.Max(0, lives - 1);

            var left = lives == 0 ? "billiards-popup-out" : "billiards-popup-life-lost";
            Popup.PopupEntity(Loc.GetString(left, ("player", player.Name)), ent);
        }

        table.Players[table.Turn] = player with { Score = lives };

        // Clearing the rack starts a fresh one rather than finishing; it carries on until
        // one player remains.
        if (SharedBilliardsTableSystem.ObjectBallsLeft(table) == 0)
        {
            // The next shot is a break again, with no ball in hand.
            table.Balls = BilliardsSimulation.Rack(TableRandom(ent));
            table.AwaitingBreak = true;
            table.BallInHand = false;
            Popup.PopupEntity(Loc.GetString("billiards-popup-rerack"), ent);
        }

        if (!TryFinishKiller(ent))
            AdvanceTurn(table);
    }

    private void ScoreFewestShots(Entity<BilliardsTableComponent> ent, bool scratched)
    {
        var table = ent.Comp;
        // Score counts shots here, and the turn is never passed.
        var player = table.Players[table.Turn];

        // Every turn costs a shot, pocketed or not.
        table.Players[table.Turn] = player with { Score = player.Score + 1 };

        if (scratched)
        {
            // A scratch ends the round with no winner.
            table.BallInHand = false;
            Finish(ent, -1, null);
            return;
        }

        // Clearing the rack wins for the current shooter.
        if (SharedBilliardsTableSystem.ObjectBallsLeft(table) == 0)
            Finish(ent, table.Turn, null);
    }
}

/*
 * Shared base for lights-out events: a per-tick helper that runs the flicker-then-smash sequence
 * on lists supplied by the derived rules, and a check that an entity stands on a given station's
 * grid.
 */
using Content.Server.Ghost;
using Content.Server.Shuttles.Components;
using Content.Server.Station.Components;
using Content.Server.StationEvents.Events;
using Content.Shared.Damage;
using Content.Shared.Station.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Server.StationEvents.Events;

public abstract class LightsOutRule<T> : StationEventSystem<T> where T : IComponent
{
    protected void InteriorActiveTick(IGameTiming time,
        IRobustRandom rand,
        GhostSystem ghost,
        DamageableSystem dmg,
        ref TimeSpan? smashingTime,
        IList<EntityUid> lightsToFlicker,
        IList<EntityUid> lightsToBreak,
        ref int targetIndex,
        DamageSpecifier damage,
        float damageProbability)
    {
        // Before the deadline, each flicker light independently has a 25% chance per tick of a
        // ghost boo event.
        if (time.CurTime < smashingTime)
        {
            foreach (var lightUid in lightsToFlicker)
            {
                if (rand.Prob(0.25f))
                    ghost.DoGhostBooEvent(lightUid);
            }
        }
        else if (targetIndex < lightsToBreak.Count)
        {
            // Smash next light
            if (rand.Prob(damageProbability))
                dmg.TryChangeDamage(lightsToBreak[targetIndex], damage, true);
            // The index advances whether or not damage landed, so with 3 targets three ticks each
            // try one light and the fourth tick clears the deadline.
            targetIndex += 1;
        }
        else
            smashingTime = null;
    }

    protected bool IsEntityOnStation(EntityUid ent, EntityUid station)
    {
        var xform = Transform(ent);
        if (!TryComp<StationMemberComponent>(xform.GridUid, out var member))
            return false;

        if (HasComp<StationCentcommComponent>(xform.GridUid))
            return false;

        // Entities on a grid that is not a station member, or on a CentComm grid, are rejected
        // before the station match.
        return HasComp<BecomesStationComponent>(xform.GridUid) && member.Station == station;
    }
}

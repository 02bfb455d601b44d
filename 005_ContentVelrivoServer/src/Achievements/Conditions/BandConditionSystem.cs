/*
 * Every ten seconds, finds bands of instruments that are playing and gives band achievement
 * progress to their players. Check groups each playing instrument's player under the master
 * instrument it follows, and also adds the master's own player to that group. It then tests each
 * group against every condition entry. Players who pass get one point of progress each. When a
 * condition requires a twin, a player only scores if their twin is in the same band.
 */
using Content.Server.Instruments;
using Content.Server.Objectives.Components;
using Content.Shared.Mind;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class BandConditionSystem : PeriodicConditionSystem<BandCondition>
{
    protected override TimeSpan Interval => TimeSpan.FromSeconds(10);

    protected override void Check()
    {
        var groups = new Dictionary<EntityUid, HashSet<EntityUid>>();
        var query = EntityQueryEnumerator<InstrumentComponent>();
        while (query.MoveNext(out var uid, out var instrument))
        {
            if (!instrument.Playing)
                continue;

            if (instrument.Master is not { } master || instrument.InstrumentPlayer is not { } player)
                continue;

            // The first follower seen for a master creates the group and adds the master's player,
            // so the leader counts toward the size without its own Playing state being checked.
            if (!groups.TryGetValue(master, out var members))
            {
                members = new HashSet<EntityUid>();
                groups[master] = members;
                if (TryComp(master, out InstrumentComponent? masterInstrument) &&
                    masterInstrument.InstrumentPlayer is { } masterPlayer)
                {
                    members.Add(masterPlayer);
                }
            }

            // The set drops duplicates, so a player already added as a master isn't counted twice.
            members.Add(player);
        }

        foreach (var members in groups.Values)
        {
            foreach (var (prototype, condition) in Entries)
            {
                // For example, with MinSize 3, a leader with one follower has a count of 2 and is
                // skipped.
                if (members.Count < condition.MinSize)
                    continue;

                foreach (var player in members)
                {
                    if (!condition.RequireTwin || HasTwinInBand(player, members))
                        Achievements.AddProgress(player, prototype);
                }
            }
        }
    }

    private bool HasTwinInBand(EntityUid player, HashSet<EntityUid> members)
    {
        // The twin is the entity owned by the mind that the player's TargetOverrideComponent
        // targets.
        if (TryComp(player, out TargetOverrideComponent? target) &&
            TryComp(target.Target, out MindComponent? mind) &&
            mind.OwnedEntity is { } twin)
        {
            return members.Contains(twin);
        }

        return false;
    }
}

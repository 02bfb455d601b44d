/*
 * Runs the stare activity as a step machine: it walks to within StareRange of the target, says the
 * stare line on arrival, waits a random span between MinStareTime and MaxStareTime, then ends.
 */
using Content.Shared.Actions;
using Content.Shared.Chat;
using Robust.Shared.Random;

namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletBrainSystem
{
    private void RunStare(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // A missing or absent target ends the stare at any step, before any move or line.
        if (brain.Target is not { } target || !Present(target))
        {
            End(ent);
            return;
        }

        switch (brain.Step)
        {
            case CrewletStep.Start:
                Approach(ent, target, brain.StareRange, now);
                return;
            case CrewletStep.Approach:
                switch (Move(ent, now))
                {
                    case CrewletMove.Moving: return;
                    case CrewletMove.Arrived:
                        _chat.TrySendInGameICMessage(ent.Owner, Loc.GetString(brain.StareLine), InGameICChatType.Speak, true, true);
                        WaitFor(ent, _random.Next(brain.MinStareTime, brain.MaxStareTime), now);
                        break;
                    // Any move result other than moving or arrived ends the stare without
                    // speaking.
                    default: End(ent); return;
                }
                break;
            case CrewletStep.Wait:
                if (now >= brain.StepEnds)
                {
                    End(ent);
                    return;
                }
                break;
        }

        // Only the arrival tick and the wait ticks reach this point, so turning to face the target
        // starts once the crewlet is in range.
        _rotate.TryFaceCoordinates(ent, _transform.GetWorldPosition(target));
    }
}

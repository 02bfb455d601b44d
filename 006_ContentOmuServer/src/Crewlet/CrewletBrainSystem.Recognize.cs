using Content.Shared.Chat;
using Content.Shared.IdentityManagement;
using Content.Shared.Mobs.Components;
using Robust.Shared.Random;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Recognizing the person who drew this one into being: the person
/// whose appearance it returns.
/// </summary>
public sealed partial class CrewletBrainSystem
{
    /// <summary>Whether this crewlet recognizes <paramref name="person"/> as its template, not yet known as its owner.</summary>
    private bool Recognizes(Entity<CrewletBrainComponent> ent, EntityUid person, TimeSpan now)
    {
        // Only the template counts, and only while not yet the known owner. Comparing the seen
        // identity's name with the true name skips a template in disguise. The chance roll comes
        // last, so it is spent only on a real match.
        if (_crewletQuery.TryComp(ent, out var crewlet)
            && crewlet.Template == person
            && person != ent.Comp.KnownOwner
            && IsReady(ent.Comp, CrewletActivity.Recognize, now)
            && Name(Identity.Entity(person, EntityManager, ent)) == Name(person)) // not disguised
            return _random.Prob(ent.Comp.RecognizeChance);

        return false;
    }

    /// <summary>
    /// Whether the recognize candidate is still here, alive and in sight;
    /// if so it becomes the candidate for the activity.
    /// </summary>
    private bool WantsRecognize(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.RecognizeCandidate is not { } person || !IsReady(brain, CrewletActivity.Recognize, now))
            return false;

        // Cleared before the checks, so a candidate that fails them is dropped and not retried.
        brain.RecognizeCandidate = null;
        if (!Present(person) || !_mobState.IsAlive(person) || !InSight(ent, person))
            return false;

        brain.Candidate = person;
        return true;
    }

    /// <summary>Three lines, one per wait: <see cref="CrewletBrainComponent.RecognizeStare"/>, <see cref="CrewletBrainComponent.RecognizeSelf"/>, then a pick of <see cref="CrewletBrainComponent.RecognizeLines"/>.</summary>
    private void RunRecognize(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.Target is not { } target || !Present(target))
        {
            End(ent);
            return;
        }

        _rotate.TryFaceCoordinates(ent, _transform.GetWorldPosition(target));
        // Each line waits out its own stare time. Count picks the next line, and a fourth pass
        // finds no line and ends the activity.
        if (brain.Step == CrewletStep.Wait && now < brain.StepEnds)
            return;

        var name = Identity.Name(target, EntityManager, ent);
        var line = brain.Count switch
        {
            0 => Loc.GetString(brain.RecognizeStare, ("name", name)),
            1 => Loc.GetString(brain.RecognizeSelf, ("crewlet", ent.Owner)),
            2 => Loc.GetString(_random.Pick(_proto.Index(brain.RecognizeLines).Values),
                ("name", name),
                ("crewlet", ent.Owner)),
            _ => null,
        };
        if (line == null)
        {
            End(ent);
            return;
        }

        // Sent as an emote, not speech.
        _chat.TrySendInGameICMessage(ent, line, InGameICChatType.Emote, false);
        brain.Count++;
        WaitFor(ent, _random.Next(brain.MinStareTime, brain.MaxStareTime), now);
    }
}

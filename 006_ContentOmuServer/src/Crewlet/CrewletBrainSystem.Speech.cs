using System.Collections.Generic;
using System.Linq;
using Content.Shared.Animals.Components;
using Content.Shared.Body.Components;
using Content.Shared.Chat;
using Content.Shared.Chat.TypingIndicator;
using Content.Shared.Chemistry.Components;
using Content.Shared.Chemistry.EntitySystems;
using Robust.Shared.Audio;
using Robust.Shared.Map;
using Robust.Shared.Random;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Speech: lines from the crewlet's parrot memory, a typing indicator
/// before them, and now and then a glow or a blood wave.
/// </summary>
public sealed partial class CrewletBrainSystem
{
    /// <summary>
    /// One speech tick: finishes a typed line, answers its name, vocalizes
    /// from memory, and rolls for typing, a glow or a blood wave.
    /// </summary>
    private void UpdateSpeech(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // Typing started by the random roll has no pending line and just clears here.
        if (brain.TypingEnds is { } ends && now >= ends)
        {
            StopTyping(ent);
            if (brain.PendingLine is { } line)
            {
                brain.PendingLine = null;
                Say(ent, line);
            }
        }

        // The answer to its name is said at once, with no typing indicator, and it pushes back the
        // next vocalize.
        if (brain.NameCalled)
        {
            brain.NameCalled = false;
            brain.NextVocalize = now + _random.Next(brain.MinVocalizeInterval, brain.MaxVocalizeInterval);
            if (PickMemory(ent) is { } heard)
                Say(ent, heard);
        }

        // Not while a line is pending, so a typed line is never replaced before it is said.
        if (now >= brain.NextVocalize && brain.PendingLine is null)
        {
            brain.NextVocalize = now + _random.Next(brain.MinVocalizeInterval, brain.MaxVocalizeInterval);
            // The timer resets even when there is no memory or the crewlet can't speak.
            if (PickMemory(ent) is { } heard
                && _actionBlocker.CanSpeak(ent))
            {
                brain.PendingLine = heard;
                StartTyping(ent, now + brain.TypingTime);
            }
        }

        if (now < brain.NextTypingRoll)
            return;

        brain.NextTypingRoll = now + brain.TypingRollInterval;
        // One roll falls into one of three bands. With TypingChance 0.1, GlowChance 0.05 and
        // BloodWaveChance 0.02, a roll under 0.1 types, 0.1 to 0.15 glows, 0.15 to 0.17 spills
        // blood, and anything higher does nothing.
        var roll = _random.NextFloat();
        if (roll < brain.TypingChance)
        {
            // Skipped while already typing, so the roll never stretches the indicator of a pending
            // line.
            if (brain.TypingEnds is null && _actionBlocker.CanSpeak(ent))
                StartTyping(ent, now + brain.TypingTime);
        }
        else if (roll < brain.TypingChance + brain.GlowChance)
        {
            // Spawned attached at the crewlet's own origin, so the glow moves with it.
            SpawnAttachedTo(brain.GlowEffect, new EntityCoordinates(ent, System.Numerics.Vector2.Zero));
            _crewlet.Flare(ent);
            _crewlet.FleshForm(ent, brain.FleshForm, brain.FleshFormTime);
        }
        else if (roll < brain.TypingChance + brain.GlowChance + brain.BloodWaveChance)
            SpillBloodWave(ent);
    }

    /// <summary>
    /// Emotes, plays a sound and spills a pool of the crewlet's own blood, or
    /// of the fallback reagent, scaled to <see cref="CrewletBrainComponent.BloodWaveVolume"/>.
    /// </summary>
    private void SpillBloodWave(Entity<CrewletBrainComponent> ent)
    {
        var brain = ent.Comp;
        var blood = TryComp(ent, out BloodstreamComponent? stream)
            ? new Solution(stream.BloodReferenceSolution)
            : new Solution(
                brain.BloodWaveReagent,
                brain.BloodWaveVolume
            );
        // Scaled to the set volume whatever the source holds. For example, a 50 u reference with
        // BloodWaveVolume 20 scales by 0.4.
        blood.ScaleSolution(brain.BloodWaveVolume.Float() / blood.Volume.Float());

        _chat.TrySendInGameICMessage(ent, Loc.GetString(brain.BloodWaveText), InGameICChatType.Emote, false);
        _audio.PlayPvs(brain.BloodWaveSound, ent);
        _puddle.TrySpillAt(ent, blood, out _, true);
    }

    /// <summary>
    /// Shows the typing indicator until <paramref name="until"/>. Refreshing an
    /// in-progress one just moves the point it stops at.
    /// </summary>
    private void StartTyping(Entity<CrewletBrainComponent> ent, TimeSpan until)
    {
        ent.Comp.TypingEnds = until;
        _appearance.SetData(ent.Owner, TypingIndicatorVisuals.State, TypingIndicatorState.Typing);
    }

    /// <summary>Clears the typing indicator, if one is shown.</summary>
    private void StopTyping(Entity<CrewletBrainComponent> ent)
    {
        // A no-op when no indicator is shown, so the appearance isn't set again.
        if (ent.Comp.TypingEnds is null)
            return;

        ent.Comp.TypingEnds = null;
        _appearance.SetData(ent.Owner, TypingIndicatorVisuals.State, TypingIndicatorState.None);
    }

    /// <summary>
    /// A remembered line to say, picked at random: sometimes two mashed
    /// together instead.
    /// </summary>
    private string? PickMemory(Entity<CrewletBrainComponent> ent)
    {
        if (!TryComp(ent, out ParrotMemoryComponent? memory) || memory.SpeechMemories.Count == 0)
            return null;

        var memories = memory.SpeechMemories;
        // A mashup needs two memories. If it gives nothing, a single line is said instead.
        if (memories.Count > 1 && _random.Prob(ent.Comp.MashupChance)
            && Mashup(memories) is { } mashup)
            return mashup;

        return memories[_random.Next(memories.Count)].Message;
    }

    /// <summary>
    /// Stitches the front of one remembered line onto the back of another.
    /// The two lines aren't split at the same point, so the result is longer
    /// or shorter than either; a line of fewer than two words gives nothing.
    /// </summary>
    private string? Mashup(List<SpeechMemory> memories)
    {
        var first = _random.Next(memories.Count);
        // Drawn from one fewer and shifted past the first, so the two lines always differ. For
        // example, with 3 lines and first 1, a draw of 0 stays 0 and a draw of 1 becomes 2.
        var second = _random.Next(memories.Count - 1);
        if (second >= first)
            second++; // skip the one already picked

        var a = memories[first].Message.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        var b = memories[second].Message.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        switch (a.Length, b.Length)
        {
            case ( < 2, _) or (_, < 2):
                return null; // nothing to mix
        }

        // The cut keeps at least one word of the first line and drops at least one. The tail drops
        // at least the first word of the second line and keeps at least one. For example, 4 and 3
        // words with cut 2 and tail 1 give 2 + 2 = 4 words.
        var cut = _random.Next(1, a.Length);
        var tail = _random.Next(1, b.Length);

        return string.Join(' ', a[..cut].Concat(b[tail..]));
    }
}

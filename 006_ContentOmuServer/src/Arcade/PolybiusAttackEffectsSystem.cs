/*
 * Runs the Polybius attack effects on entities that carry PolybiusAttackEffectsComponent, driven
 * both by forced sleep and by per-tick timers. Borgs, drones, AI-held entities and Diona humanoids
 * get random freezes: a stun plus a queued sequence of lines. Other entities get a line sequence
 * only when forced sleep starts, and silicons also get a blackout. Each attack fills the
 * component's PendingLines queue, and Update releases one line at a time, spaced evenly over the
 * attack's duration. Update also sends occasional unlock or intruder alerts to machines and
 * silicons, but only while no lines are queued.
 */
using System.Numerics;
using System.Linq;
using Content.Velrivo.Shared.Sandevistan;
using Content.Omu.Shared.Arcade;
using Content.Omu.Server.StationAI;
using Content.Shared._EinsteinEngines.Silicon.Components;
using Content.Shared._Imp.Drone;
using Content.Shared.Bed.Sleep;
using Content.Shared.Dataset;
using Content.Shared.Humanoid;
using Content.Shared.Humanoid.Prototypes;
using Content.Shared.Movement.Systems;
using Content.Shared.Popups;
using Content.Shared.Silicons.Borgs.Components;
using Content.Shared.Silicons.StationAi;
using Content.Shared.Stunnable;
using Content.Shared.StatusEffectNew;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Physics.Systems;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Arcade;

public sealed class PolybiusAttackEffectsSystem : EntitySystem
{
    /// <summary>
    /// Compared against a humanoid's species in UsesFreezeAttacks, so Diona get timed freezes just
    /// as machines do.
    /// </summary>
    private static readonly ProtoId<SpeciesPrototype> Diona = "Diona";

    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly StationAiEyePopupSystem _eyePopup = default!;
    [Dependency] private readonly SharedPhysicsSystem _physics = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly IPrototypeManager _prototype = default!;
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly StatusEffectsSystem _statusEffects = default!;
    [Dependency] private readonly SharedStunSystem _stun = default!;
    [Dependency] private readonly IGameTiming _timing = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<PolybiusAttackEffectsComponent, MapInitEvent>(OnMapInit);
        SubscribeLocalEvent<PolybiusAttackEffectsComponent, TryingToSleepEvent>(OnTryingToSleep);
    }

    /// <summary>
    /// Both first events land at a random time inside their min–max windows after map init, not at
    /// map init itself.
    /// </summary>
    private void OnMapInit(Entity<PolybiusAttackEffectsComponent> ent, ref MapInitEvent args)
    {
        ent.Comp.NextUnlockTime =
            _timing.CurTime + _random.Next(ent.Comp.MinTimeBetweenUnlocks, ent.Comp.MaxTimeBetweenUnlocks);
        ent.Comp.NextFreezeTime =
            _timing.CurTime + _random.Next(ent.Comp.MinTimeBetweenFreezes, ent.Comp.MaxTimeBetweenFreezes);
    }

    /// <summary>
    /// Borg chassis, drones and AI-held entities get the public diagnostic sequence when they
    /// freeze, and they are eligible for unlock alerts.
    /// </summary>
    private bool IsFreezingMachine(EntityUid uid)
    {
        return HasComp<BorgChassisComponent>(uid)
               || HasComp<DroneComponent>(uid)
               || HasComp<StationAiHeldComponent>(uid);
    }

    /// <summary>
    /// For an entity with no humanoid appearance, CompOrNull gives null, which never equals Diona,
    /// so only the machine check can make it true.
    /// </summary>
    public bool UsesFreezeAttacks(EntityUid uid)
    {
        return IsFreezingMachine(uid) || CompOrNull<HumanoidAppearanceComponent>(uid)?.Species == Diona;
    }

    /// <summary>
    /// PolybiusFalseLawsSystem uses this to hold back law alerts while a sequence is still showing.
    /// </summary>
    public bool IsShowingAttackLines(EntityUid uid)
    {
        return TryComp<PolybiusAttackEffectsComponent>(uid, out var effects) && effects.PendingLines.Count > 0;
    }

    /// <summary>
    /// Freeze users are left out because their attacks come from TryFreeze. The effect is also
    /// skipped for forced sleep with no end time, since the sequence needs a finite span to divide
    /// into line intervals.
    /// </summary>
    private void OnTryingToSleep(Entity<PolybiusAttackEffectsComponent> ent, ref TryingToSleepEvent args)
    {
        if (UsesFreezeAttacks(ent)
            || !_statusEffects.TryGetTime(ent, SleepingSystem.StatusEffectForcedSleeping, out var time)
            || time.Item2 is not { } endTime)
            return;

        var duration = endTime - _timing.CurTime;
        // Freezing machines were already excluded above, so silicons that reach this point are
        // neither borgs, drones nor AI-held.
        if (!HasComp<SiliconComponent>(ent))
        {
            StartParanoia(ent, ent.Comp, duration);
            return;
        }

        _statusEffects.TrySetStatusEffectDuration(ent, ent.Comp.BlackoutEffect, duration);
        StartSiliconAttack(ent, ent.Comp, duration);
    }

    /// <summary>
    /// Queues the DiagnosticStart line, MiddleLines random diagnostic lines, then DiagnosticEnd,
    /// and marks them public. The glitch expires together with the attack. AI-held entities get no
    /// sound or flicker, and the flicker's end uses the flicker component's own Duration, not the
    /// attack length.
    /// </summary>
    private void StartSiliconAttack(EntityUid uid, PolybiusAttackEffectsComponent effects, TimeSpan duration)
    {
        var middle = PickLines(effects.Diagnostics, effects.MiddleLines);

        QueueLines(effects, effects.DiagnosticStart, middle, effects.DiagnosticEnd, duration);

        effects.LinesArePublic = true;

        var glitch = EnsureComp<SandevistanGlitchComponent>(uid);
        glitch.ExpiresAt = _timing.CurTime + duration;
        Dirty(uid, glitch);

        if (HasComp<StationAiHeldComponent>(uid))
            return;

        _audio.PlayPvs(effects.DiagnosticSound, uid);

        if (!TryComp<PolybiusLightFlickerComponent>(uid, out var flicker))
            return;

        flicker.EndTime = _timing.CurTime + flicker.Duration;
        Dirty(uid, flicker);
    }

    /// <summary>
    /// The next freeze is timed from the end of this one, so freezes cannot overlap. For example, a
    /// 5 s freeze at t=100 with a 60 s gap schedules the next one at t=165.
    /// </summary>
    private void TryFreeze(EntityUid uid, PolybiusAttackEffectsComponent effects)
    {
        if (effects.NextFreezeTime > _timing.CurTime)
            return;

        var duration = _random.Next(effects.MinFreezeDuration, effects.MaxFreezeDuration);
        effects.NextFreezeTime = _timing.CurTime + duration +
                                 _random.Next(effects.MinTimeBetweenFreezes, effects.MaxTimeBetweenFreezes);
        _stun.TryUpdateStunDuration(uid, duration);

        if (IsFreezingMachine(uid))
            StartSiliconAttack(uid, effects, duration);
        else
            StartParanoia(uid, effects, duration);
    }

    /// <summary>
    /// Takes up to SpeciesLines lines from the species dataset, if one matches, then fills up to
    /// MiddleLines from the generic set. For example, MiddleLines 5 with 2 species lines adds 3
    /// generic lines. If species lines already exceed MiddleLines, the Take asks for a negative
    /// count and adds nothing. The shuffle mixes species and generic lines, and the lines stay
    /// private to the entity.
    /// </summary>
    private void StartParanoia(EntityUid uid, PolybiusAttackEffectsComponent effects, TimeSpan duration)
    {
        var lines = new List<string>();
        if (TryComp<HumanoidAppearanceComponent>(uid, out var appearance)
            && effects.SpeciesParanoia.TryGetValue(appearance.Species, out var speciesParanoia))
        {
            lines = PickLines(speciesParanoia, effects.SpeciesLines);
        }

        lines.AddRange(PickLines(effects.Paranoia, effects.MiddleLines - lines.Count));
        _random.Shuffle(lines);

        QueueLines(effects, effects.ParanoiaStart, lines, effects.ParanoiaEnd, duration);
        effects.LinesArePublic = false;
    }

    /// <summary>
    /// Runs every tick while the stun lasts, zeroing the AI eye's velocity so it stays put during a
    /// freeze. Without an eye it does nothing.
    /// </summary>
    private void HoldAiEyeStill(EntityUid uid)
    {
        if (!HasComp<StunnedComponent>(uid))
            return;

        if (_eyePopup.GetEye(uid) is { } eye)
            _physics.SetLinearVelocity(eye, Vector2.Zero);
    }

    /// <summary>
    /// Shuffles the whole dataset and keeps the first count values. It returns fewer lines if the
    /// dataset is smaller.
    /// </summary>
    private List<string> PickLines(ProtoId<LocalizedDatasetPrototype> dataset, int count)
    {
        var lines = _prototype.Index(dataset).Values.ToList();
        _random.Shuffle(lines);
        return lines.Take(count).ToList();
    }

    /// <summary>
    /// Any sequence in progress is dropped. The interval divides the duration by every queued line,
    /// including start and end: 10 s with 3 middle lines gives 5 lines, 2 s apart. The first line
    /// is due on the next tick.
    /// </summary>
    private void QueueLines(PolybiusAttackEffectsComponent effects, Robust.Shared.Localization.LocId start,
        List<string> middle, Robust.Shared.Localization.LocId end, TimeSpan duration)
    {
        effects.PendingLines.Clear();
        effects.PendingLines.Enqueue(start);
        foreach (var line in middle)
        {
            effects.PendingLines.Enqueue(line);
        }

        effects.PendingLines.Enqueue(end);
        effects.LineInterval = duration / effects.PendingLines.Count;
        effects.NextLineTime = _timing.CurTime;
    }

    /// <summary>
    /// Shows at most one line per tick. NextLineTime advances from its own previous value rather
    /// than from now, so a late tick does not push back the lines after it.
    /// </summary>
    private void ShowNextLine(EntityUid uid, PolybiusAttackEffectsComponent effects)
    {
        if (effects.NextLineTime > _timing.CurTime || !effects.PendingLines.TryDequeue(out var line))
            return;

        effects.NextLineTime += effects.LineInterval;
        // AI-held entities always get lines privately, even in a public diagnostic sequence.
        if (effects.LinesArePublic && !HasComp<StationAiHeldComponent>(uid))
            _popup.PopupEntity(Loc.GetString(line), uid, PopupType.Medium);
        else
            _eyePopup.PopupToSelf(Loc.GetString(line), uid);
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        var query = EntityQueryEnumerator<PolybiusAttackEffectsComponent>();
        while (query.MoveNext(out var uid, out var effects))
        {
            ShowNextLine(uid, effects);

            if (UsesFreezeAttacks(uid))
            {
                TryFreeze(uid, effects);
                HoldAiEyeStill(uid);
            }

            // Only freezing machines and silicon-component entities get unlock alerts.
            if (effects.NextUnlockTime > _timing.CurTime
                || (!IsFreezingMachine(uid) && !HasComp<SiliconComponent>(uid)))
                continue;

            // The timer is rescheduled before the pending-lines check, so an alert skipped during
            // a sequence waits for a whole new interval.
            effects.NextUnlockTime =
                _timing.CurTime + _random.Next(effects.MinTimeBetweenUnlocks, effects.MaxTimeBetweenUnlocks);
            if (effects.PendingLines.Count > 0)
                continue;

            // AI-held entities get the intruder text and sound, and everything else gets the
            // unlock text and sound.
            var ai = HasComp<StationAiHeldComponent>(uid);
            _eyePopup.PopupToSelf(Loc.GetString(ai ? effects.StationAiIntruderPopup : effects.UnlockPopup), uid);
            _audio.PlayGlobal(ai ? effects.StationAiIntruderSound : effects.UnlockSound, uid);
        }
    }
}

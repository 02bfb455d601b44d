/*
 * Runs timed scares for humanoids that carry PolybiusSpeciesScaresComponent. Map init schedules
 * the first attempt. Each Update first finishes a due pending scare, then on a due attempt
 * reschedules and, when allowed, picks a random scare for the humanoid's species. Starting a scare
 * runs its emote and then waits for its delay before the popup, sound and spawn happen.
 */
using Content.Shared.Chat;
using Content.Shared.Humanoid;
using Content.Shared.Popups;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Arcade;

public sealed class PolybiusSpeciesScaresSystem : EntitySystem
{
    [Dependency] private readonly PolybiusAttackEffectsSystem _attackEffects = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedChatSystem _chat = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly IGameTiming _timing = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<PolybiusSpeciesScaresComponent, MapInitEvent>(OnMapInit);
    }

    private void OnMapInit(Entity<PolybiusSpeciesScaresComponent> ent, ref MapInitEvent args)
    {
        // The first attempt falls a random interval between the component's minimum and maximum
        // after map init.
        ent.Comp.NextScareTime = _timing.CurTime + _random.Next(ent.Comp.MinTimeBetweenScares, ent.Comp.MaxTimeBetweenScares);
    }

    private void StartScare(EntityUid uid, PolybiusSpeciesScaresComponent scares, PolybiusSpeciesScare scare)
    {
        // If the emote fails, the scare is dropped. NextScareTime was already advanced, so the
        // next try waits a full new interval.
        if (scare.Emote is { } emote
            && !_chat.TryEmoteWithChat(uid, emote, ChatTransmitRange.Normal, false, null, false, false))
        {
            return;
        }

        scares.PendingScare = scare;
        // With the default zero Delay, the scare still finishes on the next Update, because the
        // finish check runs before the start step.
        scares.PendingScareTime = _timing.CurTime + scare.Delay;
    }

    private void FinishScare(EntityUid uid, PolybiusSpeciesScare scare)
    {
        var coords = Transform(uid).Coordinates;

        // Only the scared entity itself sees the popup.
        _popup.PopupEntity(Loc.GetString(scare.Popup), uid, uid, scare.PopupType);
        _audio.PlayStatic(scare.Sound, uid, coords.Offset(_random.NextVector2(scare.SoundDistance)));

        if (scare.Spawn is { } spawn)
            Spawn(spawn, coords);
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        var query = EntityQueryEnumerator<PolybiusSpeciesScaresComponent, HumanoidAppearanceComponent>();
        while (query.MoveNext(out var uid, out var scares, out var appearance))
        {
            if (scares.PendingScare is { } pending && scares.PendingScareTime <= _timing.CurTime)
            {
                // The pending scare is cleared before it is finished.
                scares.PendingScare = null;
                FinishScare(uid, pending);
            }

            if (scares.NextScareTime > _timing.CurTime)
                continue;

            // The next attempt is rescheduled before the skip checks, so a skipped chance still
            // waits a full interval.
            scares.NextScareTime = _timing.CurTime + _random.Next(scares.MinTimeBetweenScares, scares.MaxTimeBetweenScares);

            if (scares.PendingScare != null)
                continue;

            // No scare while attack lines are being shown.
            if (_attackEffects.IsShowingAttackLines(uid))
                continue;

            // Species with no entry in Scares are never scared.
            if (!scares.Scares.TryGetValue(appearance.Species, out var options))
                continue;

            StartScare(uid, scares, _random.Pick(options));
        }
    }
}

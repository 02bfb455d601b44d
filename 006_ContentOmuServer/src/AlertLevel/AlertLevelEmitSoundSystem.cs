/*
 * Keeps the use and activate sounds of entities with AlertLevelEmitSoundComponent matched to the
 * alert level. On map init an entity reads its owning station's current level, and on every
 * AlertLevelChangedEvent all such entities are given the new level's sound. SetSound makes the
 * choice for both paths and writes it into whichever emit-sound components the entity has.
 */
using Content.Server.AlertLevel;
using Content.Server.Station.Systems;
using Content.Shared.Sound.Components;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Omu.Server.AlertLevel;

public sealed class AlertLevelEmitSoundSystem : EntitySystem
{
    [Dependency] private readonly StationSystem _station = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<AlertLevelChangedEvent>(OnAlertLevelChanged);
        SubscribeLocalEvent<AlertLevelEmitSoundComponent, MapInitEvent>(OnMapInit);
    }

    private void OnAlertLevelChanged(AlertLevelChangedEvent args)
    {
        var enumerator = EntityQueryEnumerator<AlertLevelEmitSoundComponent>();
        while (enumerator.MoveNext(out var uid, out var emitSound))
        {
            SetSound((uid, emitSound), args.AlertLevel);
        }
    }

    private void OnMapInit(Entity<AlertLevelEmitSoundComponent> ent, ref MapInitEvent args)
    {
        var station = _station.GetOwningStation(ent.Owner);
        // With no owning station, or a station without AlertLevelComponent, the level is null and
        // the entity falls back to DefaultSound.
        SetSound(ent, CompOrNull<AlertLevelComponent>(station)?.CurrentLevel);
    }

    private void SetSound(Entity<AlertLevelEmitSoundComponent> ent, string? level)
    {
        // A level missing from Sounds also falls back: with Sounds holding only "red", level "red"
        // picks that entry and "blue" picks DefaultSound.
        SoundSpecifier sound =
            level is not null && ent.Comp.Sounds.TryGetValue(level, out var levelSound)
                ? levelSound
                : ent.Comp.DefaultSound;

        if (TryComp<EmitSoundOnUseComponent>(ent, out var useSound))
        {
            useSound.Sound = sound;
            // Dirty sends the changed sound to clients.
            Dirty(ent, useSound);
        }

        if (TryComp<EmitSoundOnActivateComponent>(ent, out var activateSound))
        {
            activateSound.Sound = sound;
            Dirty(ent, activateSound);
        }
    }
}

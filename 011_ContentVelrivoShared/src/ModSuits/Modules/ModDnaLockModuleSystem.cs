/*
 * Lets a suit module lock access to the suit to one DNA string and toggles that lock each time the
 * module is used. While a lock is set, access attempts by anyone whose DNA differs are cancelled.
 */
using Content.Shared.Forensics.Components;
using Content.Shared.Popups;
using Robust.Shared.Audio.Systems;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed class ModDnaLockModuleSystem : EntitySystem
{
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;

    [SubscribeLocalEvent]
    private void OnAccessAttempt(Entity<ModDnaLockModuleComponent> ent, ref ModSuitAccessAttemptEvent args)
    {
        // A user without a DNA component reads as null, which never equals a set lock, so that
        // user is refused too.
        if (ent.Comp.LockedDna is {} locked && GetDna(args.User) != locked)
            args.Cancelled = true;
    }

    [SubscribeLocalEvent]
    private void OnUsed(Entity<ModDnaLockModuleComponent> ent, ref ModModuleUsedEvent args)
    {
        // Marked handled even when the user has no DNA and nothing changes.
        args.Handled = true;

        // A use while locked only clears the lock; locking again takes a second use.
        if (ent.Comp.LockedDna != null)
        {
            ent.Comp.LockedDna = null;
            Dirty(ent);
            _audio.PlayPredicted(ent.Comp.Sound, args.User, args.User);
            _popup.PopupClient(Loc.GetString("modsuit-dna-unlocked"), args.User, args.User);
            return;
        }

        var dna = GetDna(args.User);
        if (dna == null)
        {
            _popup.PopupClient(Loc.GetString("modsuit-dna-none"), args.User, args.User);
            return;
        }

        ent.Comp.LockedDna = dna;
        Dirty(ent);
        _audio.PlayPredicted(ent.Comp.Sound, args.User, args.User);
        _popup.PopupClient(Loc.GetString("modsuit-dna-locked"), args.User, args.User);
    }

    /// <summary>
    /// Returns the DNA string from the user's DnaComponent, or null if they have none.
    /// </summary>
    private string? GetDna(EntityUid user)
    {
        return TryComp<DnaComponent>(user, out var dna) ? dna.DNA : null;
    }
}

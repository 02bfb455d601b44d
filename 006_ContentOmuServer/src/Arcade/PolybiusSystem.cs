/*
 * Runs the Polybius arcade and its effects on players. Opening the arcade UI sets a status effect
 * on the user and marks them forgotten, after which each spoken "polybius" is swapped for a random
 * name or trail-off and a popup is shown. An EntitySpokeEvent on the arcade starts a spiral visual
 * that Update switches off once SpiralEndTime passes. The status effect's component list is added
 * to the target on apply, and the same Granted set is removed when the effect ends.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Content.Omu.Server.StationAI;
using Content.Omu.Shared.Arcade;
using Content.Shared.Arcade;
using Content.Shared.Chat;
using Content.Shared.Dataset;
using Content.Shared.StatusEffectNew;
using Content.Shared.Traits.Assorted;
using Content.Shared.UserInterface;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Arcade;

public sealed class PolybiusSystem : EntitySystem
{
    [Dependency] private readonly SharedAppearanceSystem _appearance = default!;
    [Dependency] private readonly PolybiusAttackEffectsSystem _attackEffects = default!;
    [Dependency] private readonly StationAiEyePopupSystem _eyePopup = default!;
    [Dependency] private readonly IPrototypeManager _prototype = default!;
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly StatusEffectsSystem _statusEffects = default!;
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly SharedUserInterfaceSystem _ui = default!;

    /// <summary>
    /// Group 1 is the name, group 2 an optional possessive and group 3 any trailing dots, so
    /// "Polybius's..." splits into "Polybius", "'s" and "...".
    /// </summary>
    private static readonly Regex GameName =
        new(@"(polybius)('s)?(\.*)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<PolybiusArcadeComponent, AfterActivatableUIOpenEvent>(OnArcadeOpened);
        SubscribeLocalEvent<PolybiusArcadeComponent, PolybiusArcadePlayMessage>(OnArcadePlay);
        SubscribeLocalEvent<PolybiusArcadeComponent, EntitySpokeEvent>(OnArcadeSpoke);
        SubscribeLocalEvent<PolybiusForgottenComponent, TransformSpeechEvent>(OnForgottenSpeech);
        SubscribeLocalEvent<PolybiusStatusEffectComponent, StatusEffectAppliedEvent>(OnStatusEffectApplied);
        SubscribeLocalEvent<PolybiusStatusEffectComponent, StatusEffectRemovedEvent>(OnStatusEffectRemoved);
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        var query = EntityQueryEnumerator<PolybiusArcadeComponent>();

        while (query.MoveNext(out var uid, out var arcade))
        {
            // A null SpiralEndTime means no spiral is running, so each arcade is reset once and
            // then skipped.
            if (arcade.SpiralEndTime is { } endTime && endTime <= _timing.CurTime)
            {
                arcade.SpiralEndTime = null;
                _appearance.SetData(uid, PolybiusArcadeVisuals.Spiraling, false);
            }
        }
    }

    private void OnArcadeOpened(Entity<PolybiusArcadeComponent> ent, ref AfterActivatableUIOpenEvent args)
    {
        _statusEffects.TrySetStatusEffectDuration(args.User, ent.Comp.StatusEffect, ent.Comp.Duration);
        EnsureComp<PolybiusForgottenComponent>(args.User);
    }

    private void OnForgottenSpeech(Entity<PolybiusForgottenComponent> ent, ref TransformSpeechEvent args)
    {
        // Returning here keeps the popup from showing for speech without the name.
        if (!GameName.IsMatch(args.Message))
            return;

        // Each match draws its own word, so a message naming the game twice can get two different
        // replacements.
        args.Message = GameName.Replace(args.Message,
            match => FitReplacement(match, PickForgottenWord(ent.Comp)));
        _eyePopup.PopupToSelf(Loc.GetString(ent.Comp.Popup), ent);
    }

    private string PickForgottenWord(PolybiusForgottenComponent forgotten)
    {
        // This is an even chance between a name and a trail-off. The previous pick is excluded so
        // the same word doesn't come up twice in a row, unless it is the dataset's only word.
        var dataset = _random.Prob(0.5f) ? forgotten.Names : forgotten.TrailOffs;
        // With dataset words [a, b] and LastWord a, only b remains to pick from.
        var words = _prototype.Index(dataset).Values
            .Where(word => word != forgotten.LastWord)
            .ToList();
        // The entries are localization keys, turned into text by Loc.GetString below.
        forgotten.LastWord = _random.Pick(words.Count > 0 ? words : _prototype.Index(dataset).Values);
        return Loc.GetString(forgotten.LastWord);
    }

    private static string FitReplacement(Match match, string replacement)
    {
        var spokenName = match.Groups[1].Value;
        // A replacement ending in "..." drops the spoken suffix, so "polybius's." becomes "um..."
        // for "um..." but "Name's." for "Name".
        var fitted = replacement.EndsWith("...")
            ? replacement
            : replacement + match.Groups[2].Value + match.Groups[3].Value;

        // An all-caps spoken name such as "POLYBIUS" makes the whole replacement upper case.
        if (spokenName == spokenName.ToUpperInvariant())
            return fitted.ToUpperInvariant();

        // A match at the start of the message gets its first letter capitalized.
        if (match.Index == 0)
            return char.ToUpperInvariant(fitted[0]) + fitted[1..];

        return fitted;
    }

    private void OnArcadePlay(Entity<PolybiusArcadeComponent> ent, ref PolybiusArcadePlayMessage args)
    {
        _eyePopup.PopupToSelf(Loc.GetString(ent.Comp.PlayPopup), args.Actor);
        _ui.CloseUi(ent.Owner, args.UiKey, args.Actor);
    }

    private void OnArcadeSpoke(Entity<PolybiusArcadeComponent> ent, ref EntitySpokeEvent args)
    {
        // Each speech sets the end time from now, so repeated speech keeps the spiral running.
        ent.Comp.SpiralEndTime = _timing.CurTime + ent.Comp.SpiralDuration;
        _appearance.SetData(ent, PolybiusArcadeVisuals.Spiraling, true);
    }

    private void OnStatusEffectApplied(Entity<PolybiusStatusEffectComponent> ent, ref StatusEffectAppliedEvent args)
    {
        foreach (var (name, entry) in ent.Comp.Components)
        {
            // Narcolepsy is not granted to targets that use freeze attacks.
            if (entry.Component is NarcolepsyComponent && _attackEffects.UsesFreezeAttacks(args.Target))
                continue;

            // Only components the target lacks are recorded, so removal later strips nothing the
            // target already had.
            if (!HasComp(args.Target, entry.Component.GetType()))
                ent.Comp.Granted[name] = entry;
        }

        EntityManager.AddComponents(args.Target, ent.Comp.Granted);
    }

    private void OnStatusEffectRemoved(Entity<PolybiusStatusEffectComponent> ent, ref StatusEffectRemovedEvent args)
    {
        // Removes exactly the recorded Granted set rather than the full Components list.
        EntityManager.RemoveComponents(args.Target, ent.Comp.Granted);
    }
}

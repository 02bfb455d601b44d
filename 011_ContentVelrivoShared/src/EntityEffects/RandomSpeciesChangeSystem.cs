/*
 * Picks a random species for a humanoid and applies it. The effect's whitelist narrows the species
 * prototypes, then its blacklist removes entries, and the result goes to the shared effects system
 * as a new species-change effect with the transfer-appearance flag.
 */
using System.Linq;
using Content.Shared.Humanoid;
using Content.Shared.Humanoid.Prototypes;
using Content.Shared.EntityEffects;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Velrivo.Shared.EntityEffects;

/// <summary>
///     Handles <see cref="RandomSpeciesChange"/> effect.
/// </summary>
public sealed partial class RandomSpeciesChangeSystem : EntityEffectSystem<HumanoidAppearanceComponent, RandomSpeciesChange>
{
    [Dependency] IPrototypeManager _proto = default!;
    [Dependency] IRobustRandom _random = default!;
    [Dependency] SharedEntityEffectsSystem _effects = default!;

    protected override void Effect(Entity<HumanoidAppearanceComponent> entity,
        ref EntityEffectEvent<RandomSpeciesChange> args)
    {
        var randomChange = args.Effect;
        var allowedSpecies = _proto.EnumeratePrototypes<SpeciesPrototype>().AsEnumerable();

        // A null or empty whitelist allows every species. The blacklist filter runs after it, so a
        // species on both lists is excluded.
        if (randomChange.SpeciesWhitelist != null && randomChange.SpeciesWhitelist.Count > 0)
            allowedSpecies = allowedSpecies.Where(q => randomChange.SpeciesWhitelist.Contains(q.ID));

        if (randomChange.SpeciesBlacklist != null && randomChange.SpeciesBlacklist.Count > 0)
            allowedSpecies = allowedSpecies.Where(q => !randomChange.SpeciesBlacklist.Contains(q.ID));

        // Materializing the lazy filters once gives Pick an indexed list.
        var candidates = allowedSpecies.ToList();

        // When the filters leave no species, the entity is left unchanged.
        if (candidates.Count == 0)
            return;

        var newSpecies = _random.Pick(candidates);

        // The change itself is done by the SpeciesChange effect, not by this system.
        _effects.TryApplyEffect(entity.Owner, new SpeciesChange(newSpecies.ID, randomChange.TransferAppearance));
    }
}

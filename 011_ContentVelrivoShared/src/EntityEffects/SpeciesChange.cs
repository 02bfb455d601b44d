/*
 * Declares two entity effects that change a humanoid's species. The system here handles
 * SpeciesChange on entities with HumanoidAppearanceComponent by overwriting the species and
 * marking the component dirty.
 */
using Content.Shared.EntityEffects;
using Content.Shared.Humanoid;
using Content.Shared.Humanoid.Prototypes;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.EntityEffects;

/// <summary>
/// Turns a humanoid into one of the allowed species, picked at random.
/// </summary>
public sealed partial class RandomSpeciesChange : EntityEffectBase<RandomSpeciesChange>
{
    [DataField]
    public List<ProtoId<SpeciesPrototype>>? SpeciesWhitelist;

    [DataField]
    public List<ProtoId<SpeciesPrototype>>? SpeciesBlacklist;

    [DataField]
    public bool TransferAppearance = true;

    /// <summary>
    /// Returning null leaves the effect without a guidebook line.
    /// </summary>
    public override string? EntityEffectGuidebookText(IPrototypeManager prototype, IEntitySystemManager entSys) => null;
}

/// <summary>
/// Turns a humanoid into the given species.
/// </summary>
public sealed partial class SpeciesChange : EntityEffectBase<SpeciesChange>
{
    [DataField(required: true)]
    public ProtoId<SpeciesPrototype> NewSpecies;

    [DataField]
    public bool TransferAppearance = true;

    /// <summary>
    /// The parameterless constructor is for the serializer; the other builds the effect in code,
    /// converting the species string to a ProtoId.
    /// </summary>
    public SpeciesChange() { }

    public SpeciesChange(string newSpecies, bool transferAppearance)
    {
        NewSpecies = newSpecies;
        TransferAppearance = transferAppearance;
    }

    public override string? EntityEffectGuidebookText(IPrototypeManager prototype, IEntitySystemManager entSys) => null;
}

public sealed class SpeciesChangeSystem : EntityEffectSystem<HumanoidAppearanceComponent, SpeciesChange>
{
    protected override void Effect(Entity<HumanoidAppearanceComponent> entity, ref EntityEffectEvent<SpeciesChange> args)
    {
        entity.Comp.Species = args.Effect.NewSpecies;
        // Dirty marks the component as changed so its new state is networked; without it, clients
        // keep the old species.
        Dirty(entity);
    }
}

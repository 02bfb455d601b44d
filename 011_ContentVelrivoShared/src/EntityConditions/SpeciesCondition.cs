using Content.Shared.Humanoid.Prototypes;
using Content.Shared.EntityConditions;
using Robust.Shared.Prototypes;
using System.Collections.Generic;

namespace Content.Velrivo.Shared.EntityConditions;

/// <summary>
/// Checks if the entity is one of <see cref="Species"/>.
/// </summary>
public sealed partial class SpeciesCondition : EntityConditionBase<SpeciesCondition>
{
    /// <summary>
    /// Data files must supply this list. The check passes when the entity's species is any one of
    /// its entries.
    /// </summary>
    [DataField(required: true)]
    public List<ProtoId<SpeciesPrototype>> Species = [];

    public override string EntityConditionGuidebookText(IPrototypeManager prototype)
    {
        // These conditions give no guidebook text.
        return string.Empty;
    }
}

/*
 * Declares a data-definable entity effect type, built on the generic entity effect base, that
 * provides no guidebook text.
 */
using Content.Shared.EntityEffects;
using Robust.Shared.Prototypes;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.EntityEffects;

[DataDefinition]
public sealed partial class MakeUnreactiveEntityEffect : EntityEffectBase<MakeUnreactiveEntityEffect>
{
    /// <summary>
    /// Ignores both managers and always yields null, so no description string is produced.
    /// </summary>
    public override string? EntityEffectGuidebookText(IPrototypeManager prototype, IEntitySystemManager entSys) => null;
}

/*
 * One part of a partial entity effect class, overriding the guidebook text hook so that it yields
 * no text.
 */
using Content.Shared.EntityEffects;
using Content.Shared.IdentityManagement;
using Robust.Shared.Prototypes;
using Robust.Shared.GameObjects;
using Content.Shared.Atmos;
using Content.Shared.FixedPoint;
using Content.Shared.Inventory;

namespace Content.Velrivo.Shared.EntityEffects;

public sealed partial class MakeUnreactiveEntityEffect : EntityEffectBase<MakeUnreactiveEntityEffect>
{
    public override string? EntityEffectGuidebookText(IPrototypeManager prototype, IEntitySystemManager entSys)
    {
        // Neither the prototype manager nor the system manager is read, so every call returns
        // null.
        return null;
    }
}

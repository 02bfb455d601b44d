/*
 * Abstract component base that gives grab stage overrides a shared starting stage.
 */
using Content.Velrivo.Common.Grab;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Common.MartialArts;

public abstract partial class GrabStagesOverrideComponent : Component
{
    /// <summary>
    /// Readonly and set inline, so it stays Soft after construction.
    /// </summary>
    public readonly GrabStage StartingStage = GrabStage.Soft;
}

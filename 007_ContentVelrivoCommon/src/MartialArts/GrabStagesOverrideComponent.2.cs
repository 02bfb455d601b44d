using Content.Velrivo.Common.Grab;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Common.MartialArts;

/// <summary>
/// Shared grab stages override configuration for martial arts moves.
/// Gives component ability to set grab stage
/// </summary>
public abstract partial class GrabStagesOverrideComponent : Component
{
    /// <summary>
    /// A readonly field with an initializer, so every derived component starts grabs at the soft
    /// stage; only the base declaration sets it.
    /// </summary>
    public readonly GrabStage StartingStage = GrabStage.Soft;
}

using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Server.Arcade;

/// <summary>
/// Applied to a victim with the polybius status effect to add new components.
/// </summary>
[RegisterComponent, Access(typeof(PolybiusSystem))]
public sealed partial class PolybiusStatusEffectComponent : Component
{
    /// <summary>
    /// The components to grant to the target while the effect lasts.
    /// </summary>
    [DataField(required: true)]
    public ComponentRegistry Components = new();

    /// <summary>
    /// The components actually added on apply, which are removed again when the effect ends.
    /// </summary>
    public ComponentRegistry Granted = new();
}

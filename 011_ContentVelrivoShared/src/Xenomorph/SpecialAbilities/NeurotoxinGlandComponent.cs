using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.Xenomorph.SpecialAbilities;

/// <summary>
/// This is used for the static drain ability of neurotoxin runners.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class NeurotoxinGlandComponent : Component
{
    /// <summary>
    /// Starts off; sent to clients through the generated component state, so server-side changes
    /// must be marked dirty.
    /// </summary>
    [ViewVariables, AutoNetworkedField]
    public bool Active = false;
}

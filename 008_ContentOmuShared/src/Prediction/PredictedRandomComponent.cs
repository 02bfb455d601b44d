/*
 * Keeps a networked per-entity roll counter that only the predicted random system may access, so
 * each draw gets a fresh seed.
 */
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.ViewVariables;

namespace Content.Omu.Shared.Prediction;

/// <summary>
/// Holds the rolls count for PredictedRandomSystem.GetRandom
/// </summary>
[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentState(false), Access(typeof(PredictedRandomSystem))]
public sealed partial class PredictedRandomComponent : Component
{
    /// <summary>
    /// Advanced once per GetRandom call and hashed into its seed.
    /// </summary>
    [ViewVariables]
    [AutoNetworkedField]
    public int Rolls;
}

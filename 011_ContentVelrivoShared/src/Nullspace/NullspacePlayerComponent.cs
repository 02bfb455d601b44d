/*
 * Holds a player's nullspace state. Stamina, exhaustion, sprint, freeze and pitch are saved and
 * sent to clients through generated component state, while yaw values are not.
 */
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.GameObjects;
using Robust.Shared.Analyzers;
using Robust.Shared.ViewVariables;
using Robust.Shared.Maths;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations;

namespace Content.Velrivo.Shared.Nullspace;

/// <summary>
/// Server-owned movement, camera, and stamina state for a player in nullspace.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class NullspacePlayerComponent : Component
{
    /// <summary>
    /// A newly added component starts at 1.
    /// </summary>
    [DataField]
    [AutoNetworkedField]
    public float Stamina = 1f;

    [DataField]
    [AutoNetworkedField]
    public bool Exhausted;

    [DataField]
    [AutoNetworkedField]
    public bool Sprinting;

    [DataField]
    [AutoNetworkedField]
    public bool Frozen;

    /// <summary>
    /// This is only visible in view-variables, and is neither serialized nor part of the generated
    /// network state.
    /// </summary>
    [ViewVariables]
    public Angle Yaw;

    [ViewVariables]
    public Angle PrevYaw;

    [DataField]
    [AutoNetworkedField]
    public float Pitch;
}

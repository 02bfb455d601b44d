using System.Numerics;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Jiggle;

/// <summary>
/// Jiggle component.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class JiggleComponent : Component
{
    /// <summary>
    /// Each field here has the same two attributes; a new field without AutoNetworkedField would
    /// not be sent to clients, which would keep its default.
    /// </summary>
    [DataField, AutoNetworkedField]
    public float Stiffness = 120f;

    [DataField, AutoNetworkedField]
    public float Damping = 6f;

    [DataField, AutoNetworkedField]
    public float Inertia = 5f;

    [DataField, AutoNetworkedField]
    public float Drag = 0.25f;

    [DataField, AutoNetworkedField]
    public float MaxOffset = 3f;

    [DataField, AutoNetworkedField]
    public float MaxSpeed = 40f;

    [DataField, AutoNetworkedField]
    public float AnimationScale = 1f;

    [DataField, AutoNetworkedField]
    public float SwayAmplitude = 1f;

    [DataField, AutoNetworkedField]
    public float SwayPeriod = 3f;

    /// <summary>
    /// With the defaults, Base (-16) equals minus half of Height (32).
    /// </summary>
    [DataField, AutoNetworkedField]
    public float Base = -16f;

    [DataField, AutoNetworkedField]
    public float Height = 32f;
}

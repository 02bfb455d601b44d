using System.Numerics;
using Content.Velrivo.Shared.Nullspace;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Network;
using Robust.Shared.Serialization;
using Robust.Shared.Timing;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Server.Nullspace;

/// <summary>
/// Tracks a player owning a nullspace area and handles retrieval or unsilencing.
/// </summary>
[RegisterComponent, Access(typeof(NullspaceSystem))]
public sealed partial class NullspaceTrackerComponent : Component
{
    /// <summary>
    /// User whose nullspace area this tracks.
    /// </summary>
    [ViewVariables]
    public NetUserId User;

    /// <summary>
    /// Map that the user's area is on.
    /// </summary>
    [ViewVariables]
    public EntityUid Map;

    /// <summary>
    /// Time left until player is retrieved.
    /// </summary>
    [ViewVariables]
    public TimeSpan? LeaveAt;

    /// <summary>
    /// Last position of the client's entity.
    /// </summary>
    public Vector2? LastPosition;

    /// <summary>
    /// Total distance travelled since <see cref="LeaveAt"/> was assigned.
    /// </summary>
    public float StepDistance = 0f;

    /// <summary>
    /// Time that the entity was last forced to speak.
    /// </summary>
    public TimeSpan SilenceAt;
}

using System.Numerics;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.OfficeChair;

/// <summary>
/// Event that tells the client to push its user in the given direction.
/// </summary>
[Serializable, NetSerializable]
public sealed class SprayUserImpulseEvent(Vector2 impulse) : EntityEventArgs
{
    /// <summary>
    /// Set from the constructor; travels with the event to the client.
    /// </summary>
    public Vector2 Impulse = impulse;
}

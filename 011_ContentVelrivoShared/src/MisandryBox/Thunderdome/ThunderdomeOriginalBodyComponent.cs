/*
 * Attaches a single network user ID to an entity.
 */
using Robust.Shared.Network;

namespace Content.Velrivo.Shared.MisandryBox.Thunderdome;

[RegisterComponent]
public sealed partial class ThunderdomeOriginalBodyComponent : Component
{
    /// <summary>
    /// Saved and loaded with the entity through DataField serialization.
    /// </summary>
    [DataField]
    public NetUserId Owner;
}

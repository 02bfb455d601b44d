/*
 * Registered component that stores one entity reference as a data field, so it can be serialized.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.SpaceWhale;

[RegisterComponent]
public sealed partial class SpaceWhaleTargetComponent : Component
{
    [DataField]
    public EntityUid Entity { get; set; }
}

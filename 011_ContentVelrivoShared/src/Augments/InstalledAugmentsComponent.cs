/*
 * Component holding a networked, data-serialized set of network entity identifiers.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Augments;

/// <summary>
///     Stores installed augments.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class InstalledAugmentsComponent : Component
{
    /// <summary>
    /// Being a set, the same NetEntity added twice is kept only once.
    /// </summary>
    [DataField]
    public HashSet<NetEntity> InstalledAugments = new();
}

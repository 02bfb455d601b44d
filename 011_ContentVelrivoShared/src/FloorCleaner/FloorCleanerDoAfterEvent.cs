/*
 * Serializable do-after event that carries the networked entities and the (uint, Decal) pairs a
 * floor cleaning action targets.
 */
using Content.Shared.Decals;
using Content.Shared.DoAfter;
using Robust.Shared.Map;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.FloorCleaner;
[Serializable, NetSerializable]
public sealed partial class FloorCleanerDoAfterEvent(List<NetEntity> entities, HashSet<(uint, Decal)> decals) : DoAfterEvent
{
    /// <summary>
    /// Marked required, so data that defines this event must give an entity list.
    /// </summary>
    [DataField(required: true)]
    public List<NetEntity> Entities = entities;

    [DataField]
    public HashSet<(uint, Decal)> Decals = decals;

    /// <summary>
    /// Returns this same instance, so any clone shares its entity list and decal set.
    /// </summary>
    public override DoAfterEvent Clone() => this;
}

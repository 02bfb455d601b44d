// Stand-in for the engine's metadata and transform components: Robust.Shared.GameObjects.
using System.Numerics;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Robust.Shared.GameObjects;

public enum EntityLifeStage : byte
{
    PreInit = 0,
    Initializing,
    Initialized,
    MapInitialized,
    Terminating,
    Deleted,
}

[RegisterComponent]
public sealed partial class MetaDataComponent : Component
{
    public string EntityName { get; set; } = string.Empty;
    public string EntityDescription { get; set; } = string.Empty;
    public EntityPrototype? EntityPrototype { get; set; }
    public EntityLifeStage EntityLifeStage { get; set; }
    public NetEntity NetEntity { get; set; }
    public bool EntityPaused { get; set; }
    public bool EntityDeleted => EntityLifeStage >= EntityLifeStage.Deleted;
}

[RegisterComponent]
public sealed partial class TransformComponent : Component
{
    public MapId MapID { get; set; } = MapId.Nullspace;
    public EntityUid ParentUid { get; set; }
    public EntityUid? MapUid { get; set; }
    public EntityUid? GridUid { get; set; }
    /// <summary>
    /// This setter only stores the value, where the engine's setter moves the entity and raises a
    /// move event.
    /// </summary>
    public Vector2 LocalPosition { get; set; }
    public Angle LocalRotation { get; set; }
    /// <summary>Fixed to its tile; a prototype's <c>anchored: true</c> anchors the entity where it spawns.</summary>
    [DataField]
    public bool Anchored { get; set; }
    public readonly HashSet<EntityUid> Children = new();

    public EntityCoordinates Coordinates => new(ParentUid, LocalPosition);
    public int ChildCount => Children.Count;
}

/*
 * Registers a component that holds one serializable list of entity IDs.
 */
using System.Collections.Generic;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Common.Projectiles;

[RegisterComponent]
public sealed partial class ProjectileMissTargetPartChanceComponent : Component
{
    /// <summary>
    /// Each instance starts with its own empty list, not one shared between components.
    /// </summary>
    [DataField]
    public List<EntityUid> PerfectHitEntities = new();
}

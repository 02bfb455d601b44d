/*
 * A networked component that holds one entity prototype id, which prototype or map data can set
 * per entity.
 */
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Markdown.Value;

namespace Content.Velrivo.Shared.Wraith.Components;

/// <summary>
/// This is for a wraith ability that raises skeleton minions
/// </summary>

[RegisterComponent, NetworkedComponent]
public sealed partial class RaiseSkeletonComponent : Component, ISerializationGenerated<RaiseSkeletonComponent>
{
    /// <summary>
    /// Because of DataField, YAML data may replace this default; when the data leaves the field
    /// out, the value given here is used.
    /// </summary>
    [DataField]
    public EntProtoId SkeletonProto = "MobSkeletonGoon";
}

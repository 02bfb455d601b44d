using Robust.Shared.Serialization;

namespace Content.Velrivo.Common.Physics;

/// <summary>
/// How to draw the joint to one linked entity; kept per entity in <see cref="ComplexJointVisualsComponent.Data"/>.
/// </summary>
[Serializable, NetSerializable, DataRecord]
public partial record struct ComplexJointVisualsData;

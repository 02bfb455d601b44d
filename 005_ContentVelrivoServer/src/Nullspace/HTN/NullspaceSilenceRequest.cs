using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Nullspace.HTN;

/// <summary>
/// Raised on an entity to try and silence it.
/// </summary>
[Serializable, DataDefinition]
public sealed partial class NullspaceSilenceRequest : EntityEventArgs;

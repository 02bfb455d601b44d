using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Xenomorph.Hive;

/// <summary>
/// Used for marking an entity as a node in a hive.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class HiveNodeComponent : Component;

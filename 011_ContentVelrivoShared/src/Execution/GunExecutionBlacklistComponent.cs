using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Execution;

/// <summary>
/// Used on guns that cannot do executions due to untested and possibly exploitable interactions.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class GunExecutionBlacklistComponent : Component { }

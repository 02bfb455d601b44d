using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Lavaland.Common.Mobs;

/// <summary>
/// This is used to denote things that are animals.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class FaunaComponent : Component
{
}

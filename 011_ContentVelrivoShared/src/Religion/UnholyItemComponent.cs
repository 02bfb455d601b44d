using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Religion;

[RegisterComponent, NetworkedComponent]
public sealed partial class UnholyItemComponent : Component;

using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Common.BlockTeleport;

[RegisterComponent, NetworkedComponent]
public sealed partial class BlockTeleportComponent : Component;

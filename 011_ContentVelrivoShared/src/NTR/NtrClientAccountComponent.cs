using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.NTR;

[RegisterComponent, NetworkedComponent]
public sealed partial class NtrClientAccountComponent : Component;

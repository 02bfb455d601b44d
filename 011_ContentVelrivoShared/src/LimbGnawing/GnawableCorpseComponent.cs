using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.LimbGnawing;

[RegisterComponent, NetworkedComponent]
public sealed partial class GnawableCorpseComponent : Component
{
}

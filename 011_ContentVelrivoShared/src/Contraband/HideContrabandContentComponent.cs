using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Contraband;

[RegisterComponent]
public sealed partial class HideContrabandContentComponent : Component
{
}

using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Common.Changeling;

/// <summary>
/// Provides application side interface to AbsorbedComponent.
/// </summary>
[RegisterComponent]
[NetworkedComponent]
public sealed partial class AbsorbedComponent : Component
{
}

using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Content.Shared.Roles.Components;

namespace Content.Velrivo.Shared.Roles.Components;

/// <summary>
///     Added to any mind that is the Gemini.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class GeminiRoleComponent : BaseMindRoleComponent
{
}

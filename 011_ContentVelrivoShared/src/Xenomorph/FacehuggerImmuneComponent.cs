using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Xenomorph;

/// <summary>
/// This is used for marking an entity as immune to facehuggers.
/// </summary>
[RegisterComponent]
public sealed partial class FacehuggerImmuneComponent : Component;

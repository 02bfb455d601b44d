using Robust.Shared.GameStates;

namespace Content.Trauma.Common.Wizard;

/// <summary>
/// Lets entity with this component swap mind with other entities.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class MindSwappingComponent : Component;

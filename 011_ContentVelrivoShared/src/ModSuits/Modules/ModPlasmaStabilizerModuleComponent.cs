using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Stops power loss from plasma damage
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ModPlasmaStabilizerModuleComponent : Component;

using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Components;

/// <summary>
/// A suit core: its battery events are passed on to the suit it sits in.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ModCoreComponent : Component;

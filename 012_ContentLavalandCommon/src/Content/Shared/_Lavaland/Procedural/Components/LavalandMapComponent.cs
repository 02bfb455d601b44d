namespace Content.Shared._Lavaland.Procedural.Components;

/// <summary>
/// Marks a map as Lavaland.
/// </summary>
[RegisterComponent]
public sealed partial class LavalandMapComponent : Component;

// Stand-in for the base game's shuttles: Content.Shared.Shuttles.Components.
namespace Content.Shared.Shuttles.Components;

/// <summary>Marks the map that shuttles cross in faster-than-light travel.</summary>
[RegisterComponent]
public sealed partial class FTLMapComponent : Component;

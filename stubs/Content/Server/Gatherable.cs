// Stand-in for the base game's gathering: Content.Server.Gatherable.Components.
namespace Content.Server.Gatherable.Components;

/// <summary>Something that gives resources when gathered, such as a rock.</summary>
[RegisterComponent]
public sealed partial class GatherableComponent : Component;

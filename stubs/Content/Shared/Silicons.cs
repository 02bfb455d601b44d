// Stand-in for the base game's borg parts: Content.Shared.Silicons.Borgs.Components.
namespace Content.Shared.Silicons.Borgs.Components;

/// <summary>A man-machine interface: a brain put in it drives a borg.</summary>
[RegisterComponent]
public sealed partial class MMIComponent : Component;

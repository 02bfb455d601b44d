namespace Content.Omu.Shared.Clothing.Components;

/// <summary>
/// Marks the cybernetic mantle.
/// </summary>
[RegisterComponent]
public sealed partial class CyberneticMantleComponent : Component;

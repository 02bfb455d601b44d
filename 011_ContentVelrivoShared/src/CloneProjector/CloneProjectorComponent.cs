namespace Content.Velrivo.Shared.CloneProjector;

/// <summary>
/// A projector that sustains a holographic clone.
/// </summary>
[RegisterComponent]
public sealed partial class CloneProjectorComponent : Component;

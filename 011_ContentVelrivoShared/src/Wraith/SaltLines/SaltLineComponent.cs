namespace Content.Velrivo.Shared.Wraith.SaltLines;

/// <summary>
/// Marks an entity as a salt line
/// </summary>
[RegisterComponent]
public sealed partial class SaltLineComponent : Component;

namespace Content.Velrivo.Shared.Nullspace;

/// <summary>
/// Runs the shared nullspace rules while no server half derives from them; 005's NullspaceSystem replaces it.
/// </summary>
public sealed class DefaultNullspaceSystem : SharedNullspaceSystem;

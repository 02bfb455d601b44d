namespace Content.Velrivo.Shared.SlaughterDemon.Systems;

/// <summary>
/// The devour itself. Handlers of <see cref="SlaughterDevourAttemptEvent"/> order themselves after it.
/// </summary>
public sealed class SlaughterDevourSystem : EntitySystem;

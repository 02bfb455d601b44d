namespace Content.Shared._Lavaland.Aggression;

/// <summary>
/// A mob, such as a boss, that fights those who attack it.
/// </summary>
[RegisterComponent]
public sealed partial class AggressiveComponent : Component;

/// <summary>
/// Raised on an aggressive mob when it is killed; Aggressors are those who fought it.
/// </summary>
[ByRefEvent]
public readonly record struct AggressiveKilledEvent(List<EntityUid> Aggressors);

namespace Content.Velrivo.Shared.Supermatter.Events;

/// <summary>
/// Broadcast when a supermatter delaminates.
/// </summary>
public readonly record struct SupermatterDelaminatedEvent(EntityUid Supermatter);

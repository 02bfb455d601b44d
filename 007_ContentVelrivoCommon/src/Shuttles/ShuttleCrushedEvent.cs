using Robust.Shared.GameObjects;

namespace Content.Velrivo.Common.Shuttles;

/// <summary>
/// Raised on a body crushed by an arriving shuttle.
/// </summary>
[ByRefEvent]
public readonly record struct ShuttleCrushedEvent;

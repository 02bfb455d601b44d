/*
 * Defines an empty event that carries no data; only its type signals anything.
 */
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Gangwars.Events;

/// <summary>
/// Must be raised by reference, so handlers share one instance rather than copies.
/// </summary>
[ByRefEvent]
public readonly record struct GangColorAppliedEvent();

using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Fishing.Events;

/// <summary>
/// Raised on the fisher when a fish is caught.
/// </summary>
[ByRefEvent]
public readonly record struct FishCaughtEvent;

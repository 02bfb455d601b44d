using Robust.Shared.GameObjects;

namespace Content.Velrivo.Common.Kitchen;

/// <summary>
/// Raised on the cook when food is done; Count is how many portions came out.
/// </summary>
[ByRefEvent]
public readonly record struct FoodCookedEvent(int Count);

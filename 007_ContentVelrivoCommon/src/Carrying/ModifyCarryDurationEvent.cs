/*
 * Holds the carried entity and a carry-duration multiplier, which defaults to 1.
 */
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Common.Carrying;

/// <summary>
/// Raised by reference, so a handler's change to Multiplier is seen by the code that raised the
/// event.
/// </summary>
[ByRefEvent]
public record struct ModifyCarryDurationEvent(EntityUid Carried, float Multiplier = 1f);

/*
 * Declares an event payload holding a single clothing parent entity.
 */
using Robust.Shared.GameObjects;

namespace Content.Omu.Common.Clothing;

/// <summary>
/// Must be raised by reference; handlers cannot modify its readonly field.
/// </summary>
[ByRefEvent]
public readonly record struct AboutToEnterToggleableClothingContainerEvent(EntityUid ClothingParent);

using Robust.Shared.GameObjects;

namespace Content.Velrivo.Common.Botany;

/// <summary>
/// Event raised when a plant is harvested
/// </summary>
[ByRefEvent]
public readonly record struct PlantHarvestedEvent(EntityUid PlantHolder);

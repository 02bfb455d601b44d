namespace Content.Velrivo.Shared.Vehicles;

/// <summary>
/// Something a driver rides.
/// </summary>
[RegisterComponent]
public sealed partial class VehicleComponent : Component;

/// <summary>
/// Raised on a vehicle when its Driver honks its horn.
/// </summary>
[ByRefEvent]
public readonly record struct VehicleHornedEvent(EntityUid Driver);

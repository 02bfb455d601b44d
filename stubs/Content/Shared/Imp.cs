// Stand-in for another fork's drones: Content.Shared._Imp.Drone.
namespace Content.Shared._Imp.Drone;

[RegisterComponent]
public sealed partial class DroneComponent : Component;

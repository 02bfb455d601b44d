// Stand-in for the base game's nav map beacons: Content.Shared.Pinpointer.
namespace Content.Shared.Pinpointer;

[RegisterComponent]
public sealed partial class ConfigurableNavMapBeaconComponent : Component;

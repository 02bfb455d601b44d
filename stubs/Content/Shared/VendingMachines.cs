// Stand-in for the base game's vending machines: Content.Shared.VendingMachines.
namespace Content.Shared.VendingMachines;

[RegisterComponent]
public sealed partial class VendingMachineComponent : Component;

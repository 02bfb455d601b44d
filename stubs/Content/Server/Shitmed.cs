// Stand-in for another fork's server item switch: Content.Server._Shitmed.ItemSwitch. Only named, to order melee-hit handlers after it.
namespace Content.Server._Shitmed.ItemSwitch;

public sealed class ItemSwitchSystem : EntitySystem;

// Stand-in for the base game's vending machines: Content.Shared.VendingMachines (stock by prototype).
namespace Content.Shared.VendingMachines
{
    [RegisterComponent]
    public sealed partial class VendingMachineComponent : Component
    {
        [DataField]
        public Dictionary<string, VendingMachineInventoryEntry> Inventory = new();

        [DataField]
        public Dictionary<string, VendingMachineInventoryEntry> ContrabandInventory = new();

        [DataField]
        public bool Contraband;

        [DataField]
        public bool Broken;

        public bool Ejecting;
    }

    [DataDefinition]
    public sealed partial class VendingMachineInventoryEntry
    {
        /// <summary>
        /// Entries hold only an amount here; the base game's entries also carry the item's ID and
        /// inventory type.
        /// </summary>
        [DataField]
        public uint Amount;
    }
}

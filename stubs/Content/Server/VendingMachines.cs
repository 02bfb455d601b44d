// Stand-in for the base game's server vending machines: Content.Server.VendingMachines (an ejection spawns one stocked item).
namespace Content.Server.VendingMachines
{
    using Content.Shared.Access.Components;
    using Content.Shared.Access.Systems;
    using Content.Shared.VendingMachines;
    using Robust.Shared.Random;

    public sealed class VendingMachineSystem : EntitySystem
    {
        [Dependency] private readonly IRobustRandom _random = default!;
        [Dependency] private readonly AccessReaderSystem _access = default!;

        public bool IsAuthorized(EntityUid uid, EntityUid sender, VendingMachineComponent? vendComponent = null)
        {
            if (!TryComp<AccessReaderComponent>(uid, out var reader))
                return true;
            _access.FindStationRecordKeys(sender, out var keys);
            return _access.IsAllowed(_access.FindAccessTags(sender), keys, uid, reader);
        }

        /// <summary>Spawns one random stocked item beside the machine.</summary>
        public void EjectRandom(EntityUid uid, bool throwItem, bool forceEject = false, VendingMachineComponent? vendComponent = null)
        {
            // This stub ignores throwItem and forceEject and spawns the item at once, unlike the
            // game's vending machine system, which ejects after a delay and throws the item when
            // throwItem is set.
            if (!Resolve(uid, ref vendComponent))
                return;
            var stocked = vendComponent.Inventory.Where(e => e.Value.Amount > 0).ToList();
            if (vendComponent.Contraband)
                stocked.AddRange(vendComponent.ContrabandInventory.Where(e => e.Value.Amount > 0));
            if (stocked.Count == 0)
                return;
            var (id, entry) = _random.Pick(stocked);
            entry.Amount--;
            Spawn(id, Transform(uid).Coordinates);
        }
    }
}

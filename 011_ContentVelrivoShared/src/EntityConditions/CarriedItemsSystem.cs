using System.Collections.Generic;
using Content.Shared.Hands.Components;
using Content.Shared.Inventory;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Velrivo.Shared.EntityConditions;

/// <summary>
/// Collects all items on a user's hands and relevant clothing slots.
/// Clothing is scanned recursively to also check for items in pockets/back/other storages.
/// </summary>
public sealed class CarriedItemsSystem : EntitySystem
{
    [Dependency] private readonly InventorySystem _inventory = default!;

    /// <summary>
    /// Items deeper than this are still listed but their own contents are not scanned, e.g. a
    /// depth-3 box is added without its contents.
    /// </summary>
    private const int MaxDepth = 3; // deepest a pocket can go when using back slot storage: belt -> backpack -> pocket

    /// <summary>
    /// Returns a new list each call; an entity with no hands or inventory gives an empty list.
    /// </summary>
    public List<EntityUid> GetCarriedItems(EntityUid user)
    {
        var items = new List<EntityUid>();
        foreach (var uid in _inventory.GetHandOrInventoryEntities(user))
        {
            // Hands and worn slots count as depth 0, so contents are scanned at most three
            // containers below them.
            Collect(uid, items, 0);
        }

        return items;
    }

    private void Collect(EntityUid item, List<EntityUid> items, int depth)
    {
        // Containers are added as well as their contents, so a filled backpack can itself match.
        items.Add(item);
        if (depth >= MaxDepth || !TryComp(item, out ContainerManagerComponent? manager))
            return;

        // Collect items in containers like storage or backpack
        foreach (var container in manager.Containers.Values)
        {
            foreach (var contained in container.ContainedEntities)
            {
                Collect(contained, items, depth + 1);
            }
        }
    }
}

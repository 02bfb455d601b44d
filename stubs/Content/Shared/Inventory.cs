// Stand-in for the base game's inventory events: Content.Shared.Inventory.Events.
namespace Content.Shared.Inventory.Events;

/// <summary>Raised on an item when it is put into one of a wearer's slots.</summary>
public sealed class GotEquippedEvent(EntityUid equipee, EntityUid equipment, string slot) : EntityEventArgs
{
    public readonly EntityUid Equipee = equipee;
    public readonly EntityUid Equipment = equipment;
    public readonly string Slot = slot;
}

/// <summary>Raised on an item when it is taken out of a wearer's slot.</summary>
public sealed class GotUnequippedEvent(EntityUid equipee, EntityUid equipment, string slot) : EntityEventArgs
{
    public readonly EntityUid Equipee = equipee;
    public readonly EntityUid Equipment = equipment;
    public readonly string Slot = slot;
}

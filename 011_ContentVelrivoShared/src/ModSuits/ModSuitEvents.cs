using Content.Shared.Actions;
using Content.Shared.DoAfter;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.ModSuits;

#region Instant Actions
/// <summary>
/// An action event that is raised when a ModSuit is deployed.
/// </summary>
public sealed partial class ModSuitDeployActionEvent : InstantActionEvent{}

/// <summary>
/// An action event that is raised when a ModSuit module is used.
/// </summary>
public sealed partial class ModModuleActionEvent : InstantActionEvent{}
#endregion

#region DoAfter Events
/// <summary>
/// A doafter event that is raised when a ModSuit is activating or deactivating.
/// </summary>
[Serializable, NetSerializable]
public sealed partial class ModSuitToggleDoAfterEvent : SimpleDoAfterEvent{}
#endregion
#region Mod Module Action Event
/// <summary>
/// An event that is raised when a module is used.
/// </summary>
/// <param name="Suit">The suit in which the module is installed in.</param>
/// <param name="User">Whoever is using the module.</param>
[ByRefEvent]
public record struct ModModuleUsedEvent(EntityUid Suit, EntityUid User)
{
    /// <summary>
    /// Starts false and is a mutable field rather than a positional parameter, so handlers can set
    /// it after the event is built. The event is a struct raised by reference, so a handler's write
    /// here reaches the code that raised it; setting it on a copy of the struct would lose the
    /// flag.
    /// </summary>
    public bool Handled;
}
#endregion

#region Activation Events
/// <summary>
/// An event that is raised on a module when its suit activates.
/// </summary>
/// <param name="Suit">The suit the module is on.</param>
/// <param name="Wearer">The person's that wearing the Mod Suit.</param>
[ByRefEvent]
public record struct ModModuleActivatedEvent(EntityUid Suit, EntityUid? Wearer);

/// <summary>
/// An event that is raised on a module when its suit deactivates.
/// </summary>
/// <param name="Suit">The suit the module is on.</param>
/// <param name="Wearer">The person's that wearing the Mod Suit.</param>
[ByRefEvent]
public record struct ModModuleDeactivatedEvent(EntityUid Suit, EntityUid? Wearer);
#endregion

#region Suit and module events
/// <summary>
/// Raised on a module when it goes into a suit.
/// </summary>
[ByRefEvent]
public record struct ModModuleInstalledEvent(EntityUid Suit);

/// <summary>
/// Raised on a module when it is taken out of a suit.
/// </summary>
[ByRefEvent]
public record struct ModModuleRemovedEvent(EntityUid Suit);

/// <summary>
/// Raised on a toggle module before it turns on; a handler cancels it with a locale id as reason.
/// </summary>
[ByRefEvent]
public record struct ModModuleActivateAttemptEvent(EntityUid Suit, EntityUid? User)
{
    public bool Cancelled;
    public string? Reason;
}

/// <summary>
/// Raised on every module of a suit before a user may work it; a module cancels it to deny access.
/// </summary>
[ByRefEvent]
public record struct ModSuitAccessAttemptEvent(EntityUid User)
{
    public bool Cancelled;
}

/// <summary>
/// Raised on every module when the suit's wearer changes.
/// </summary>
[ByRefEvent]
public record struct ModSuitWearerChangedEvent(EntityUid? OldWearer, EntityUid? NewWearer);

/// <summary>
/// Raised on the suit whenever something its interface shows changes.
/// </summary>
[ByRefEvent]
public record struct ModSuitUpdatedEvent;
#endregion

#region Interface messages
[Serializable, NetSerializable]
public sealed class ModSuitActivateMessage : BoundUserInterfaceMessage;

[Serializable, NetSerializable]
public sealed class ModSuitToggleAllPartsMessage : BoundUserInterfaceMessage;

[Serializable, NetSerializable]
public sealed class ModSuitTogglePartMessage(string slot) : BoundUserInterfaceMessage
{
    public readonly string Slot = slot;
}

[Serializable, NetSerializable]
public sealed class ModSuitModuleToggleMessage(NetEntity module) : BoundUserInterfaceMessage
{
    public readonly NetEntity Module = module;
}

[Serializable, NetSerializable]
public sealed class ModSuitModulePinMessage(NetEntity module) : BoundUserInterfaceMessage
{
    public readonly NetEntity Module = module;
}

[Serializable, NetSerializable]
public sealed class ModSuitModuleRemoveMessage(NetEntity module) : BoundUserInterfaceMessage
{
    public readonly NetEntity Module = module;
}
#endregion

using System.Buffers.Binary;
using Content.Shared.Item;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.TypeSerializers.Implementations;
using Robust.Shared.Utility;

namespace Content.Velrivo.Shared.Factory.Filters;

/// <summary>
/// Filters entities from moving onwards when attached on entities that can act
/// as a router (e.g. splitter), for logistics system.
/// </summary>
/// <remarks>
/// An event is raised to determine if the filter allows an entity to move onwards.
/// You can add components anywhere on the entity that raises and handles
/// <see cref="AutomationFilterEvent"/>.
/// </remarks>
[RegisterComponent, NetworkedComponent]
public sealed partial class AutomationFilterComponent : Component
{
}

/// <summary>
/// Event raised directed at the splitter/router, determining
/// whether the <see cref="AutomationFilterComponent"/> allowed
/// an entity to move onwards.
/// </summary>
/// <remarks>
/// An event is raised to determine if the filter allows an entity to move onwards.
/// You can add components anywhere on the entity that raises and handles
/// <see cref="AutomationFilterEvent"/>.
///
/// <see cref="Allowed"/> indicates whether an entity can travel onwards.
/// <see cref="CouldAllow"/> indicates whether the filter may allow some entities.
///
/// If <see cref="CouldAllow"/> is true with <see cref="Allowed"/> being false,
/// the puller is expected to reject the travel of an item, but ask for more items
/// to be processed (e.g., attempt to drop items, fail to pull items, etc.).
/// When both <see cref="CouldAllow"/> and <see cref="Allowed"/> are false, the puller
/// may continue processing items without issue.
/// </remarks>
[ByRefEvent]
public partial record struct AutomationFilterEvent(
    EntityUid Item,
    bool Allowed = false,
    bool CouldAllow = false
);

[ByRefEvent]
public partial record struct AutomationFilterSplitEvent(
    int Size = 0
);

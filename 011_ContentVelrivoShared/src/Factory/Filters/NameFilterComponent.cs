using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Factory.Filters;

/// <summary>
/// Filter relays all items that match an allow/deny list of names.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState, Access(typeof(AutomationFilterSystem))]
public sealed partial class NameFilterComponent : Component
{
    /// <summary>
    /// Whether the filter should check for items matching the name or NOT matching.
    /// </summary>
    [DataField, AutoNetworkedField]
    public NameFilterMode Mode;

    /// <summary>
    /// Case-insensitive exact name of the item.
    /// </summary>
    [DataField, AutoNetworkedField]
    public string Name = string.Empty;

    /// <summary>
    /// Number of characters that can be inputted for the name.
    /// </summary>
    [DataField]
    public int MaxLength = 50;
}

/// <summary>
/// Message when the player changes the name.
/// </summary>
[Serializable, NetSerializable]
public sealed class NameFilterSetNameMessage(string name) : BoundUserInterfaceMessage
{
    /// <summary>
    /// Sent as the player typed it. Nothing in this message holds it to the component's MaxLength,
    /// so any length limit has to be applied wherever the message is received.
    /// </summary>
    public readonly string Name = name;
}

/// <summary>
/// Message when the player changes the name allowlist mode.
/// </summary>
[Serializable, NetSerializable]
public sealed class NameFilterSetModeMessage(NameFilterMode mode) : BoundUserInterfaceMessage
{
    /// <summary>
    /// Mode and Name are both AutoNetworkedFields on the component, so once set they reach clients
    /// together, while MaxLength is not part of the networked state.
    /// </summary>
    public readonly NameFilterMode Mode = mode;
}

using Content.Shared.Whitelist;
using Robust.Shared.Serialization.TypeSerializers.Interfaces;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Represents the common use of a tool, such as killing someone with a knife.
/// </summary>
[DataDefinition]
public sealed partial class CrewletToolUse
{
    /// <summary>
    /// What component the tool must target for this use.
    /// </summary>
    [DataField]
    public EntityWhitelist? Target;

    /// <summary>
    /// Component the target must not have.
    /// </summary>
    [DataField]
    public EntityWhitelist? TargetBlacklist;

    /// <summary>
    /// What components the use entity must have to mark this as usable.
    /// </summary>
    [DataField(required: true)]
    public EntityWhitelist Tool = new();

    /// <summary>
    /// Multiplier for selecting uses based on how common they are.
    /// </summary>
    [DataField]
    public float Weight = 1f;

    /// <summary>
    /// Whether this use has been taught to a crewlet or not.
    /// </summary>
    /// <remarks>
    /// Used to make some common uses (e.g. toggling a light) seem less laser focused and more like they are first encountered.
    /// </remarks>
    [DataField]
    public bool Taught;

    /// <summary>
    /// What action to select this use on.
    /// </summary>
    [DataField]
    public CrewletToolAction Action;
}

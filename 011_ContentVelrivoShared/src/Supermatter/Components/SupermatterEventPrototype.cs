using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Supermatter.Components;

/// <summary>
/// Prototype that determines what random event will take place.
/// </summary>
[Prototype]
public sealed partial class SupermatterEventPrototype : IPrototype
{
    /// <summary>
    /// Filled from the prototype's id on load; default! only silences the null warning before that.
    /// </summary>
    [IdDataField]
    public string ID { get; set; } = default!;

    /// <summary>
    /// Additional proto to spawn
    /// </summary>
    [DataField]
    public string? ProtoToSpawn;

    /// <summary>
    /// Stays null when the prototype gives no gas.
    /// </summary>
    [DataField]
    public int? GasToSpawn;

    /// <summary>
    /// SM event announcement.
    /// </summary>
    [DataField]
    public LocId? Announcement;
}

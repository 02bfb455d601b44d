using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Common.Traitor;

[Prototype]
public sealed partial class UplinkPreferencePrototype : IPrototype
{
    /// <summary>
    /// Both fields stay null when their key is absent from the prototype data.
    /// </summary>
    [DataField("loadout")]
    public string? Loadout;

    /// <summary>
    /// Component names are held as plain strings.
    /// </summary>
    [DataField("searchComponents")]
    public string[]? SearchComponents;

    ///     <summary>
    ///         Unique prototype ID. Only used in serialization and introspection.
    ///     </summary>
    [IdDataField]
    public string ID { get; private set; } = default!;
}

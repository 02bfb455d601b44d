using Content.Shared.Humanoid.Prototypes;
using Content.Shared.Whitelist;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Shared.Paper;

/// <summary>
/// A default signature font. Whitelist and Species limit which entities it applies to; both are
/// optional, since Whitelist may be null and Species starts empty.
/// </summary>
[Prototype]
public sealed class SignatureFontDefaultPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;

    /// <summary>
    /// The font to use for signatures.
    /// </summary>
    [DataField(required: true)]
    public string Font = string.Empty;

    /// <summary>
    /// Whitelist to consider for when the signature font should be applied.
    /// </summary>
    [DataField]
    public EntityWhitelist? Whitelist;

    /// <summary>
    /// List of species this font can be used on by default.
    /// </summary>
    [DataField]
    public List<ProtoId<SpeciesPrototype>> Species = new();
}

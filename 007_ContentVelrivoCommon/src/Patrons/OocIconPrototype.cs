using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Utility;

namespace Content.Velrivo.Common.Patrons;

[Prototype]
public sealed partial class OocIconPrototype : IPrototype // An OOC icon that is gated behind a patron tier.
{
    /// <summary>
    /// Localization key, not the display text itself.
    /// </summary>
    [DataField(required: true)]
    public LocId Name;

    /// <summary>
    /// Filled from the entry's id when loaded; default! only silences the null warning until then.
    /// </summary>
    [IdDataField]
    public string ID { get; private set; } = default!;

    [DataField(required: true)]
    public SpriteSpecifier Icon;

    [DataField(required: true)]
    public ProtoId<PatronTierPrototype> Tier; // The patron tier required to use this icon.
}

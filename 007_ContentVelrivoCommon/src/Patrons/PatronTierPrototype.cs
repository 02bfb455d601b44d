/*
 * Defines a data-loaded prototype for one patron tier, holding its database and Discord role IDs,
 * display name, priority, an optional OOC icon, cosmetic flags that default to off, and references
 * to other tiers.
 */
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Common.Patrons;

[Prototype]
public sealed partial class PatronTierPrototype : IPrototype
{
    /// <summary>
    /// Filled by the prototype loader from the entry's id; default! only suppresses nullability
    /// warnings before loading.
    /// </summary>
    [IdDataField]
    public string ID { get; private set; } = default!;

    /// <summary>
    /// Internal ID of the DB for patrons
    /// </summary>
    [DataField(required: true)]
    public int DatabaseId;

    [DataField(required: true)]
    public LocId Name;

    /// <summary>
    /// Required, so a tier without a role fails to load.
    /// </summary>
    [DataField(required: true)]
    public ulong DiscordRole;

    [DataField]
    public int Priority;

    [DataField]
    public ProtoId<OocIconPrototype>? Icon = null;

    [DataField]
    public bool ShowOnCredits = false;

    [DataField]
    public bool GhostColor = false;

    [DataField]
    public bool GhostCosmetics = false;

    [DataField]
    public bool GhostParticles = false;

    [DataField]
    public bool LobbyMessage = false;

    [DataField]
    public bool RoundEndShoutout = false;

    /// <summary>
    /// Empty unless the tier's data lists other tier IDs.
    /// </summary>
    [DataField]
    public List<ProtoId<PatronTierPrototype>> OocIconTiers = [];
}

using System.Collections.Generic;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Common.Patrons;

[Prototype]
public sealed partial class PatronTierPrototype : IPrototype
{
    /// <summary>
    /// Patron database ranking, used for comparing patron ranks.
    /// </summary>
    [DataField(required: true)]
    public int DatabaseId = default!;

    /// <summary>
    /// Loc name displayed shown in OOC prefix.
    /// </summary>
    [DataField(required: true)]
    public LocId Name = default!;

    /// <summary>
    /// Prototype identifier used in YAML and by ProtoId references such as OocIconTiers; the setter
    /// is private so only the serializer assigns it. Distinct from DatabaseId, which is the value
    /// used for rank comparison, so renaming an ID does not change ordering. Required fields
    /// default to default! only to satisfy nullability, since the serializer rejects a prototype
    /// missing them; an absent Icon stays null, and the unset booleans and Priority default to
    /// false and zero.
    /// </summary>
    [IdDataField]
    public string ID { get; private set; } = default!;

    /// <summary>
    /// IDs of OOC icons that tiers share with one another.
    /// </summary>
    [DataField]
    public List<ProtoId<PatronTierPrototype>> OocIconTiers = [];

    /// <summary>
    /// Determines what icons are used for OOC prefixes.
    /// </summary>
    [DataField]
    public ProtoId<OocIconPrototype>? Icon;

    /// <summary>
    /// Discord role ID.
    /// </summary>
    [DataField(required: true)]
    public ulong DiscordRole = default!;

    /// <summary>
    /// Roundstart priority.
    /// </summary>
    [DataField]
    public int Priority;

    /// <summary>
    /// If true, will show on the Credits Menu.
    /// </summary>
    [DataField]
    public bool ShowOnCredits;

    #region Abilities

    /// <summary>
    /// If true, ghosts will be able to change their color.
    /// </summary>
    [DataField]
    public bool GhostColor;

    /// <summary>
    /// If true, ghosts will be able to use various cosmetic choices.
    /// </summary>
    [DataField]
    public bool GhostCosmetics;

    /// <summary>
    /// If true, ghosts will be able to use various particles.
    /// </summary>
    [DataField]
    public bool GhostParticles;

    #endregion

    #region Announcements

    /// <summary>
    /// If true, will announce them in the lobby.
    /// </summary>
    [DataField]
    public bool LobbyMessage;

    /// <summary>
    /// If true, shouts them out at round end.
    /// </summary>
    [DataField]
    public bool RoundEndShoutout;

    #endregion
}

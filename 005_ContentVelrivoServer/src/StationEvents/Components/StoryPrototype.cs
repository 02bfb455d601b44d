/*
 * Defines a story prototype loaded from data: a player-count range, a description, blocked
 * roundstart antagonist prototypes, and optional beat references.
 */
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.StationEvents.Components;

[Prototype]
public sealed partial class StoryPrototype : IPrototype
{
    [ViewVariables]
    [IdDataField]
    public string ID { get; private set; } = default!;

    [DataField("minPlayers")]
    public int MinPlayers = -1;

    [DataField("maxPlayers")]
    public int MaxPlayers = int.MaxValue;

    [DataField("description")]
    public string Description = default!;

    [DataField("blockedRoundstartAntags")]
    public HashSet<EntProtoId> BlockedRoundstartAntags = new();

    /// <summary>
    /// Stays null when the data gives no beats, which is distinct from an empty array.
    /// </summary>
    [DataField("beats")]
    public ProtoId<StoryBeatPrototype>[]? Beats;
}

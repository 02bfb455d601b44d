/*
 * Capoeira event for a spin kick, carrying an optional emote prototype id that defaults to Flip.
 */
using Content.Shared.Chat.Prototypes;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.MartialArts.Events;

public sealed partial class SpinKickPerformedEvent : BaseCapoeiraEvent
{
    /// <summary>
    /// Nullable and loadable from data, so a definition can replace or clear the Flip default.
    /// </summary>
    [DataField]
    public ProtoId<EmotePrototype>? Emote = "Flip";
}

/*
 * Registers a component that extends the martial-art grant base with a serialized flag and a learn
 * message.
 */
using Robust.Shared.GameStates;
using Robust.Shared.Localization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.MartialArts.Components;

[RegisterComponent]
public sealed partial class GrantCqcComponent : GrantMartialArtKnowledgeComponent
{
    [DataField]
    public bool IsBlocked;

    /// <summary>
    /// It has no initializer here, so it starts null until something assigns it.
    /// </summary>
    public override LocId? LearnMessage { get; set; }
}

/*
 * Sets which martial arts form the base knowledge-granting component hands out, defaulting to hell
 * ripping, and leaves the learn message empty.
 */
using Content.Velrivo.Common.MartialArts;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.MartialArts.Components;

/// <summary>
/// Grants hell ripping martial art.
/// </summary>
[RegisterComponent]
public sealed partial class GrantHellRipComponent : GrantMartialArtKnowledgeComponent
{
    /// <summary>
    /// Prototype data can replace this default form.
    /// </summary>
    [DataField]
    public override MartialArtsForms MartialArtsForm { get; set; } = MartialArtsForms.HellRipping;

    /// <summary>
    /// Has no DataField of its own and starts null.
    /// </summary>
    public override LocId? LearnMessage { get; set; }
}

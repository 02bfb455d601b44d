/*
 * Configures a grant of wrestling knowledge. It extends the shared martial-art grant component
 * with an opponent-belt flag, an equip sound and a record of the last saying.
 */
using Content.Velrivo.Common.MartialArts;
using Content.Velrivo.Shared.MartialArts.Datums;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations;
using Robust.Shared.Utility;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.MartialArts.Components;

[RegisterComponent]
public sealed partial class GrantWrestlingComponent : GrantMartialArtKnowledgeComponent
{
    [DataField]
    public bool RequireOpponentBelt;

    /// <summary>
    /// Overridden here without a DataField attribute, unlike MartialArtsForm below.
    /// </summary>
    public override LocId? LearnMessage { get; set; }

    /// <summary>
    /// Defaults to Wrestling, so prototypes need not set the form.
    /// </summary>
    [DataField]
    public override MartialArtsForms MartialArtsForm { get; set; } = MartialArtsForms.Wrestling;

    [DataField]
    public SoundSpecifier? EquipSound;

    /// <summary>
    /// Marked only for ViewVariables and not as a DataField, so it is runtime state and is not read
    /// from prototype data.
    /// </summary>
    [ViewVariables]
    public LocId? LastSaying;
}

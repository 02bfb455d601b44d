/*
 * Data for the Polybius forgotten effect, which only PolybiusSystem may access: the name and
 * trail-off datasets, the popup text and a stored LastWord string.
 */
using Content.Omu.Shared.Arcade;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;
using Content.Shared.Dataset;
using Robust.Shared.Analyzers;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Prototypes;

namespace Content.Omu.Server.Arcade;

[RegisterComponent, Access(typeof(PolybiusSystem))]
public sealed partial class PolybiusForgottenComponent : Component
{
    [DataField]
    public ProtoId<LocalizedDatasetPrototype> Names = "PolybiusForgottenNames";

    [DataField]
    public ProtoId<LocalizedDatasetPrototype> TrailOffs = "PolybiusForgottenTrailOffs";

    public string LastWord;

    [DataField]
    public LocId Popup = "polybius-forgotten-popup";
}

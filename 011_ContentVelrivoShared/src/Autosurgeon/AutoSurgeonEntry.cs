/*
 * Holds data only, filled by the serializer: components for the user and the part, an optional new
 * part prototype, the target part by type and symmetry, and an optional organ.
 */
using Content.Shared.Body.Part;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.Autosurgeon;

/// <summary>
/// One operation of a multiple autosurgeon.
/// </summary>
[DataDefinition]
public sealed partial class AutoSurgeonEntry
{
    [DataField]
    public ComponentRegistry? ComponentsToUser;

    [DataField]
    public ComponentRegistry? ComponentsToPart;

    [DataField]
    public string? NewPartProto;

    [DataField]
    public BodyPartType TargetBodyPart;

    [DataField]
    public BodyPartSymmetry TargetBodyPartSymmetry;

    [DataField]
    public string? TargetOrgan;
}

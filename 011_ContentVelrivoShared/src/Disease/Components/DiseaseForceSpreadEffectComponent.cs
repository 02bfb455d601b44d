/*
 * Registers a component, derived from ScalingDiseaseEffect, whose four fields can each be set from
 * data and otherwise default to the values given here.
 */
using Content.Velrivo.Shared.Disease;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Disease.Components;

[RegisterComponent]
public sealed partial class DiseaseForceSpreadEffectComponent : ScalingDiseaseEffect
{
    [DataField]
    public DiseaseSpreadSpecifier SpreadParams = new(1, 1, "Debug");

    [DataField]
    public float Range = 2f;

    [DataField]
    public float Chance = 1f;

    [DataField]
    public bool AddIcon = true;
}

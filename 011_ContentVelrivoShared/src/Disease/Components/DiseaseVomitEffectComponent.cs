/*
 * Registers a scaling disease effect that carries thirst and food changes, both defaulting to -40.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Disease.Components;

[RegisterComponent]
public sealed partial class DiseaseVomitEffectComponent : ScalingDiseaseEffect
{
    [DataField]
    public float ThirstChange = -40;

    [DataField]
    public float FoodChange = -40;
}

namespace Content.Velrivo.Shared.Disease.Components;

/// <summary>
/// A disease effect whose strength scales with the disease.
/// </summary>
public abstract partial class ScalingDiseaseEffect : Component
{
    [DataField]
    public float Scale = 1f;
}

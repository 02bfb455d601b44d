using Content.Shared.Body.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Disease.Components;

/// <summary>
/// The main disease effect, it vaguely allows you to change the values of components on people to anything you want.
/// </summary>
[RegisterComponent]
public sealed partial class DiseaseGenericEffectComponent : ScalingDiseaseEffect
{
    /// <summary>
    /// Required, so every prototype using this effect must provide it, even if empty.
    /// </summary>
    [DataField(required: true)]
    public Dictionary<string, float> Defaults = new Dictionary<string, float>();

    /// <summary>
    /// Defaults to true; prototypes must set it false explicitly to opt out.
    /// </summary>
    [DataField]
    public bool ZeroOnFail = true;

    /// <summary>
    /// Which component to modify.
    /// </summary>
    [DataField(required: true)]
    public string Component = string.Empty;
}

[RegisterComponent]
public sealed partial class DiseaseGrantComponentEffectComponent : Component
{
    [DataField(required: true)]
    public ComponentRegistry Components;

    /// <summary>
    /// Also defaults to true, so turning it off needs an explicit false.
    /// </summary>
    [DataField]
    public bool RemoveOnCure = true;
}

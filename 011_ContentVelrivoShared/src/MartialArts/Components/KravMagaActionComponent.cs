using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.MartialArts.Components;

/// <summary>
/// This is used for krav maga actions.
/// </summary>
[RegisterComponent]
public sealed partial class KravMagaActionComponent : Component
{
    /// <summary>
    /// Stamina Damage the move applies on perform.
    /// </summary>
    [DataField]
    public float StaminaDamage;

    /// <summary>
    /// A proper name for the move
    /// </summary>
    [DataField]
    public string Name;

    /// <summary>
    /// How long the effect lasts for.
    /// </summary>
    [DataField]
    public int EffectTime;

    /// <summary>
    /// Which move to apply on perform.
    /// </summary>
    [DataField]
    public KravMagaMoves Configuration;
}

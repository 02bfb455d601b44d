using Content.Shared.DoAfter;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.Tools;

/// <summary>
/// Spawns a sparks effect at the target while a weld runs.
/// </summary>
[RegisterComponent]
public sealed partial class WeldingSparksComponent : Component
{
    [DataField(required: true)]
    public EntProtoId EffectProto;

    /// <summary>
    /// The effect of each running weld, by its do-after.
    /// </summary>
    [ViewVariables]
    public Dictionary<DoAfterId, EntityUid> SpawnedEffects = new();
}

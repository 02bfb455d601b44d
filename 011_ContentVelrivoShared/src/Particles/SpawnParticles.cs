/*
 * Declares a data-configured entity effect carrying a particle effect prototype ID, a spawn count,
 * an optional color and an attached flag.
 */
using Content.Shared.EntityEffects;
using JetBrains.Annotations;
using Robust.Shared.EntitySerialization;
using Robust.Shared.EntitySerialization.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Physics.Components;
using Robust.Shared.Physics.Shapes;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.Particles;

[UsedImplicitly]
public sealed partial class SpawnParticles : EntityEffectBase<SpawnParticles>
{
    /// <summary>
    /// Must be set in data; default! only quiets the compiler until deserialization fills it.
    /// </summary>
    [DataField(required: true)]
    public ProtoId<ParticleEffectPrototype> ParticleProto = default!;

    /// <summary>
    /// Defaults to 1 when omitted.
    /// </summary>
    [DataField]
    public int Number = 1;

    [DataField]
    public Color? Color;

    [DataField]
    public bool Attached;

    /// <summary>
    /// Supplies no guidebook text, returning null through the null-forgiving operator.
    /// </summary>
    public override string EntityEffectGuidebookText(IPrototypeManager prototype, IEntitySystemManager entSys) => null!;
}

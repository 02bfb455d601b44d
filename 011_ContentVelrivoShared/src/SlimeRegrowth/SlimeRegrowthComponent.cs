using System;
using System.Collections.Generic;
using Content.Velrivo.Maths.FixedPoint;
using Content.Shared.Body.Part;
using Content.Shared.Damage;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Analyzers;

namespace Content.Velrivo.Shared.SlimeRegrowth;

/// <summary>
/// Lets slimepeople regrow limbs for a hunger + blood cost, taking some damage as well.
/// </summary>
[RegisterComponent, NetworkedComponent]
[Access(typeof(SlimeRegrowthSystem))]
[AutoGenerateComponentState]
public sealed partial class SlimeRegrowthComponent : Component
{
    /// <summary>
    /// Replicated to clients through the generated component state, so changing it needs the
    /// component marked dirty; null when no action entity is held.
    /// </summary>
    [DataField]
    [AutoNetworkedField]
    public EntityUid? ActionEntity;

    /// <summary>
    /// Prototype ID the action entity is built from; it must name an existing entity prototype.
    /// </summary>
    [DataField]
    public EntProtoId Action = "ActionSlimeRegrowLimb";

    /// <summary>
    /// How long the regrowing DoAfter takes.
    /// </summary>
    [DataField]
    public TimeSpan Delay = TimeSpan.FromSeconds(10);

    /// <summary>
    /// How much damage to take when limb(s) regrow.
    /// </summary>
    [DataField]
    public DamageSpecifier? Damage;

    /// <summary>
    /// Hunger cost for a single limb.
    /// </summary>
    [DataField]
    public float HungerCost = 50f;

    /// <summary>
    /// Minimum hunger required to regrow a limb.
    /// </summary>
    [DataField]
    public float MinHunger = 50f;

    /// <summary>
    /// Blood cost for regrowing any limb(s).
    /// </summary>
    [DataField]
    public FixedPoint2 BloodCost = 30;

    /// <summary>
    /// Minimum percentage of blood needed to regrow limbs.
    /// </summary>
    [DataField]
    public float MinBloodLevel = 0.8f;

    /// <summary>
    /// Only these body part types count as regrowable; the default leaves out head and torso.
    /// </summary>
    [DataField]
    public List<BodyPartType> Parts = new()
    {
        BodyPartType.Arm,
        BodyPartType.Hand,
        BodyPartType.Leg,
        BodyPartType.Foot,
    };

    [DataField]
    public SoundSpecifier? Sound = new SoundPathSpecifier("/Audio/Voice/Slime/slime_squish.ogg");
}

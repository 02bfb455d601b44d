/*
 * Holds gestation state as data fields: deliveries pairing a deliverer entity with a fixed-point
 * amount, and hatches each tracking an omen time, an owner and a stage, plus two delays, a glow
 * prototype and a warning color.
 */
using System;
using System.Collections.Generic;
using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.GameObjects;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Server.Crewlet;

[RegisterComponent]
public sealed partial class CrewletGestationComponent : Component
{
    [DataField]
    public List<CrewletDelivery> Deliveries = new();

    [DataField]
    public List<CrewletHatch> Hatches = new();

    [DataField]
    public TimeSpan WarningDelay = TimeSpan.FromSeconds(3);

    [DataField]
    public TimeSpan HatchDelay = TimeSpan.FromSeconds(7);

    [DataField]
    public EntProtoId GlowEffect = "CrewletOmenGlow";

    [DataField]
    public Color WarningColor = Color.FromHex("#a4262c");
}

[DataRecord]
public record struct CrewletDelivery(EntityUid Deliverer, FixedPoint2 Amount);

[DataDefinition]
public sealed partial class CrewletHatch
{
    /// <summary>
    /// TimeOffsetSerializer saves OmenAt relative to the current game time, so a loaded value keeps
    /// its offset.
    /// </summary>
    [DataField(customTypeSerializer: typeof(Robust.Shared.Serialization.TypeSerializers.Implementations.Custom.TimeOffsetSerializer))]
    public TimeSpan OmenAt;

    [DataField]
    public EntityUid Owner;

    /// <summary>
    /// New hatches start at Gestating unless data overrides it.
    /// </summary>
    [DataField]
    public CrewletHatchStage Stage = CrewletHatchStage.Gestating;
}

/*
 * Holds per-entity reputation state and its tuning values. Each other entity, keyed by EntityUid,
 * gets an opinion score with its last-update time and TimeSpan entries for hugs, feeding, medicine
 * and owner hits, alongside numeric knobs. The dictionaries and knobs are data fields, while the
 * five tally fields carry no DataField attribute.
 */
using System;
using System.Collections.Generic;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Maths;

namespace Content.Omu.Server.Crewlet;

[RegisterComponent]
public sealed partial class CrewletReputationComponent : Component
{
    /// <summary>
    /// Each value pairs the score with the time it was last changed.
    /// </summary>
    [DataField]
    public Dictionary<EntityUid, CrewletOpinion> Opinions = new();

    [DataField]
    public Dictionary<EntityUid, TimeSpan> NextHug = new();

    [DataField]
    public Dictionary<EntityUid, TimeSpan> NextFed = new();

    [DataField]
    public Dictionary<EntityUid, TimeSpan> NextMedicine = new();

    /// <summary>
    /// These defaults are only initial values, since data fields can be overridden from prototype
    /// data.
    /// </summary>
    [DataField]
    public float MaxOpinion = 100f;

    [DataField]
    public float DecayPerMinute = 2f;

    [DataField]
    public float HugOpinion = 4f;

    [DataField]
    public TimeSpan HugCooldown = TimeSpan.FromSeconds(30);

    [DataField]
    public float FedOpinion = 8f;

    [DataField]
    public TimeSpan FedCooldown = TimeSpan.FromSeconds(30);

    /// <summary>
    /// This value is negative, unlike the hug, fed and medicine values.
    /// </summary>
    [DataField]
    public float PoisonOpinion = -12f;

    [DataField]
    public float MedicineOpinion = 6f;

    [DataField]
    public TimeSpan MedicineCooldown = TimeSpan.FromSeconds(30);

    [DataField]
    public float HurtPerDamage = 1.5f;

    [DataField]
    public float MinHurtPenalty = 5f;

    [DataField]
    public float OwnerHurtPerDamage = 1f;

    [DataField]
    public float MinOwnerHurtPenalty = 3f;

    [DataField]
    public TimeSpan OwnerHitWindow = TimeSpan.FromSeconds(15);

    [DataField]
    public Dictionary<EntityUid, TimeSpan> OwnerHitAt = new();

    [DataField]
    public float HealedPerDamage = 0.5f;

    [DataField]
    public float MaxHealedBonus = 10f;

    [DataField]
    public float ShovedOpinion = -8f;

    /// <summary>
    /// At the defaults, the negative abandon value and the positive adopt value are 55 points
    /// apart.
    /// </summary>
    [DataField]
    public float AbandonThreshold = -40f;

    [DataField]
    public float AdoptThreshold = 15f;

    [DataField]
    public float AdoptRange = 10f;

    [DataField]
    public float FriendlyThreshold = 15f;

    [DataField]
    public float WaryThreshold = -15f;

    [DataField]
    public float StrongFeeling = 0.4f;

    [DataField]
    public Color LikeColor = Color.FromHex("#5fd35f");

    [DataField]
    public Color DislikeColor = Color.FromHex("#e05050");

    /// <summary>
    /// Without DataField, these tallies are not saved or loaded by the serializer along with the
    /// rest of the component.
    /// </summary>
    public CrewletTally Feeding;
    public CrewletTally Injection;
    public CrewletTally Hurt;
    public CrewletTally OwnerHurt;
    public CrewletTally Healed;
}

/// <summary>
/// DataRecord lets the entries in Opinions be serialized as records.
/// </summary>
[DataRecord]
public record struct CrewletOpinion(float Value, TimeSpan Updated);

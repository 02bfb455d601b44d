/*
 * Defines an entity effect with a serialized dose and builds its guidebook text from the effect's
 * chance and that dose.
 */
using Content.Velrivo.Maths.FixedPoint;
using Content.Shared.EntityEffects;
using Content.Shared.EntityEffects.Effects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Omu.Shared.EntityEffects.Effects;

/// <summary>
/// Starts crewlet gestation.
/// </summary>
public sealed partial class CrewletGestationEntityEffect : EntityEffectBase<CrewletGestationEntityEffect>
{
    /// <summary>
    /// Set from prototype data; stays 10 when the prototype leaves it out.
    /// </summary>
    [DataField]
    public FixedPoint2 Dose = FixedPoint2.New(10);

    /// <summary>
    /// The dose is converted to a float before being passed into the localized string.
    /// </summary>
    public override string EntityEffectGuidebookText(IPrototypeManager prototype, IEntitySystemManager entSys)
        => Loc.GetString("entity-effect-guidebook-crewlet-gestation",
            ("chance", Probability),
            ("dose", Dose.Float()));
}

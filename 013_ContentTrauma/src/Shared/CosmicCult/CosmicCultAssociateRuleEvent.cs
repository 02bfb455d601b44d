namespace Content.Trauma.Shared.CosmicCult;

/// <summary>
/// Raised by a rule to target the other.
/// </summary>
[ByRefEvent]
public record struct CosmicCultAssociateRuleEvent(EntityUid Originator, EntityUid Target);

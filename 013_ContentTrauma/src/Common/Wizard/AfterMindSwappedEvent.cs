/*
 * A by-ref event record carrying the performer and target of a mind swap.
 */
namespace Content.Trauma.Common.Wizard;

[ByRefEvent]
public record struct AfterMindSwappedEvent(EntityUid Performer, EntityUid Target);

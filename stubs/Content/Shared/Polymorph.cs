// Stand-in for the base game's polymorphs: Content.Shared.Polymorph.
namespace Content.Shared.Polymorph;

/// <summary>Raised on both bodies when an entity turns into another, or back.</summary>
[ByRefEvent]
public readonly record struct PolymorphedEvent(EntityUid NewEntity, bool IsRevert)
{
    /// <summary>The body it was before.</summary>
    public EntityUid OldEntity { get; init; }
}

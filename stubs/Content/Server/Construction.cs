// Stand-in for the base game's construction events: Content.Server.Construction.
namespace Content.Server.Construction;

/// <summary>Raised on an entity that construction turned into another, New, in its place.</summary>
public sealed class ConstructionChangeEntityEvent(EntityUid newUid, EntityUid oldUid) : EntityEventArgs
{
    public readonly EntityUid New = newUid;
    public readonly EntityUid Old = oldUid;
}

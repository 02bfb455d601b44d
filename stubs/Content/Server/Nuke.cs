// Stand-in for the base game's nuke: Content.Server.Nuke.
namespace Content.Server.Nuke;

/// <summary>Broadcast when a nuke goes off; OwningStation is the station it belonged to.</summary>
public sealed class NukeExplodedEvent(EntityUid? owningStation = null) : EntityEventArgs
{
    public readonly EntityUid? OwningStation = owningStation;
}

// Stand-in for the base game's activatable windows: Content.Shared.UserInterface.
namespace Content.Shared.UserInterface;

/// <summary>Raised on an entity after a user's activation opened its window.</summary>
public sealed class AfterActivatableUIOpenEvent(EntityUid who, EntityUid actor) : EntityEventArgs
{
    public readonly EntityUid User = who;
    public readonly EntityUid Actor = actor;
}

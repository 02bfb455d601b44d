// Stand-in for the base game's interaction events: Content.Shared.Interaction.
namespace Content.Shared.Interaction;

/// <summary>Raised on a user that activates something in the world, such as a bot's click on a target.</summary>
public sealed class UserActivateInWorldEvent(EntityUid user, EntityUid target, bool complex) : HandledEntityEventArgs
{
    public EntityUid User { get; } = user;
    public EntityUid Target { get; } = target;
    public bool Complex { get; } = complex;
}

/// <summary>Raised on the target when a user uses a held item on it.</summary>
public sealed class InteractUsingEvent(EntityUid user, EntityUid used, EntityUid target) : HandledEntityEventArgs
{
    public EntityUid User { get; } = user;
    public EntityUid Used { get; } = used;
    public EntityUid Target { get; } = target;
}

// Stand-in for the base game's verbs: Content.Shared.Verbs.
namespace Content.Shared.Verbs;

public class Verb
{
    public string Text = "";
    public int Priority;
    public Action? Act;
}

/// <summary>The verb of a right-click menu's alternative action.</summary>
public sealed class AlternativeVerb : Verb;

/// <summary>Raised on the target to collect the verbs of type <typeparamref name="T"/> a user may use on it.</summary>
public sealed class GetVerbsEvent<T>(EntityUid user, EntityUid target, EntityUid? using_, bool canAccess, bool canInteract) : EntityEventArgs where T : Verb
{
    public readonly List<T> Verbs = new();
    public EntityUid User { get; } = user;
    public EntityUid Target { get; } = target;
    public EntityUid? Using { get; } = using_;
    public bool CanAccess { get; } = canAccess;
    public bool CanInteract { get; } = canInteract;
}

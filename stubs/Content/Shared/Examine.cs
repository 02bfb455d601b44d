// Stand-in for the base game's examining: Content.Shared.Examine. The text is kept as markup lines.
namespace Content.Shared.Examine;

/// <summary>Raised on an entity being examined; handlers add lines.</summary>
public sealed class ExaminedEvent(EntityUid examined, EntityUid examiner, bool isInDetailsRange) : EntityEventArgs
{
    public EntityUid Examined { get; } = examined;
    public EntityUid Examiner { get; } = examiner;
    public bool IsInDetailsRange { get; } = isInDetailsRange;
    public readonly List<string> Markup = new();

    public readonly List<string> Groups = new();

    public void PushMarkup(string markup, int priority = 0) => Markup.Add(markup);

    /// <summary>Starts a group of lines under the name; its lines follow in <see cref="Markup"/>.</summary>
    public IDisposable PushGroup(string groupName, int priority = 0)
    {
        Groups.Add(groupName);
        return new GroupScope();
    }

    private sealed class GroupScope : IDisposable
    {
        public void Dispose() { }
    }
}

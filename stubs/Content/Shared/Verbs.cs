// Stand-in for the base game's verbs: Content.Shared.Verbs.
namespace Content.Shared.Verbs
{
    public class Verb : IComparable<Verb>
    {
        public string Text = "";
        public int Priority;
        public Action? Act;
        public Robust.Shared.Utility.SpriteSpecifier? Icon;
    public bool Disabled;
    public VerbCategory? Category;

    /// <summary>Every kind of verb.</summary>
    public static readonly List<Type> VerbTypes = typeof(Verb).Assembly.GetTypes().Where(t => t == typeof(Verb) || t.IsSubclassOf(typeof(Verb))).ToList();
    public Content.Shared.Database.LogImpact Impact = Content.Shared.Database.LogImpact.Low;

        /// <summary>Higher priority first, then by text.</summary>
        public int CompareTo(Verb? other)
            => other == null ? -1 : Priority != other.Priority ? other.Priority.CompareTo(Priority) : string.CompareOrdinal(Text, other.Text);
    }

    /// <summary>A submenu verbs are grouped under.</summary>
    public sealed class VerbCategory(string text)
    {
        public readonly string Text = text;
    }

    /// <summary>A verb offered for an item someone wears.</summary>
    public sealed class EquipmentVerb : Verb;

    /// <summary>The verb of a right-click menu's alternative action.</summary>
    public sealed class AlternativeVerb : Verb;

    /// <summary>Raised on the target to collect the verbs of type <typeparamref name="T"/> a user may use on it.</summary>
    public sealed class GetVerbsEvent<T>(EntityUid user, EntityUid target, EntityUid? using_, bool canAccess, bool canInteract, bool canComplexInteract = true) : EntityEventArgs where T : Verb
    {
        public readonly SortedSet<T> Verbs = new();
        public bool CanComplexInteract { get; } = canComplexInteract;
        public EntityUid User { get; } = user;
        public EntityUid Target { get; } = target;
        public EntityUid? Using { get; } = using_;
        public bool CanAccess { get; } = canAccess;
        public bool CanInteract { get; } = canInteract;
    }

    /// <summary>Sent by a client that picked a verb on a target.</summary>
    public sealed class ExecuteVerbEvent(NetEntity target, Verb requestedVerb) : EntityEventArgs
    {
        public readonly NetEntity Target = target;
        public readonly Verb RequestedVerb = requestedVerb;
    }

    /// <summary>A verb for using the held item on the target.</summary>
    public sealed class UtilityVerb : Verb;
}

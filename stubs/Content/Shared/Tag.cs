// Stand-in for the base game's tags: Content.Shared.Tag.
using Robust.Shared.Prototypes;

namespace Content.Shared.Tag;

[Prototype]
public sealed partial class TagPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;
}

[RegisterComponent]
public sealed partial class TagComponent : Component
{
    [DataField]
    public HashSet<ProtoId<TagPrototype>> Tags = new();
}

public sealed class TagSystem : EntitySystem
{
    public bool HasTag(TagComponent component, ProtoId<TagPrototype> tag) => component.Tags.Contains(tag);
    public bool HasTag(EntityUid uid, ProtoId<TagPrototype> tag) => TryComp<TagComponent>(uid, out var tags) && tags.Tags.Contains(tag);

    public bool AddTags(EntityUid entity, IEnumerable<ProtoId<TagPrototype>> tags)
    {
        var comp = EnsureComp<TagComponent>(entity);
        var added = false;
        foreach (var tag in tags)
            added |= comp.Tags.Add(tag);
        // Unlike the base game's TagSystem, which marks the component dirty after adding tags,
        // this stub never calls Dirty.
        return added;
    }
}

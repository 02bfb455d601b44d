// Stand-in for the base game's folding: Content.Shared.Foldable.
namespace Content.Shared.Foldable;

[RegisterComponent]
public sealed partial class FoldableComponent : Component
{
    [DataField]
    public bool IsFolded;
}

public sealed class FoldableSystem : EntitySystem
{
    public bool TrySetFolded(EntityUid uid, FoldableComponent comp, bool state, EntityUid? user = null)
    {
        // The user argument is ignored, and no fold check or folded event runs here, unlike the
        // base game, which can refuse the change and raises an event when it happens.
        if (comp.IsFolded == state)
            return false;
        comp.IsFolded = state;
        Dirty(uid, comp);
        return true;
    }
}

// Stand-in for the base game's drag-and-drop events: Content.Shared.DragDrop.
namespace Content.Shared.DragDrop;

/// <summary>Raised on the target to ask whether the dragged entity may be dropped on it.</summary>
[ByRefEvent]
public record struct CanDropTargetEvent(EntityUid User, EntityUid Dragged)
{
    public bool CanDrop;
    public bool Handled;
}

/// <summary>Raised on the target when the dragged entity is dropped on it.</summary>
[ByRefEvent]
public record struct DragDropTargetEvent(EntityUid User, EntityUid Dragged)
{
    public bool Handled;
}

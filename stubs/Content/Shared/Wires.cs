// Stand-in for the base game's wires panels: Content.Shared.Wires. A panel is open or closed; changing it can be refused.
namespace Content.Shared.Wires;

[RegisterComponent]
public sealed partial class WiresPanelComponent : Component
{
    [DataField]
    public bool Open;
}

/// <summary>Raised on an entity before its wires panel opens or closes.</summary>
[ByRefEvent]
public record struct AttemptChangePanelEvent(bool Open, EntityUid? User)
{
    public bool Cancelled;
}

public class SharedWiresSystem : EntitySystem
{
    public bool IsPanelOpen(Entity<WiresPanelComponent?> ent)
        => Resolve(ent, ref ent.Comp, false) && ent.Comp.Open;

    /// <summary>Opens or closes the panel unless something refuses.</summary>
    public bool TogglePanel(EntityUid uid, WiresPanelComponent panel, bool open, EntityUid? user = null)
    {
        var attempt = new AttemptChangePanelEvent(open, user);
        RaiseLocalEvent(uid, ref attempt);
        if (attempt.Cancelled)
            return false;
        panel.Open = open;
        Dirty(uid, panel);
        return true;
    }
}

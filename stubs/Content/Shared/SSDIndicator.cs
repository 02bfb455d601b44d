// Stand-in for the base game's SSD indicator: Content.Shared.SSDIndicator. A mob is SSD while no player is attached.
using Robust.Shared.Player;

namespace Content.Shared.SSDIndicator;

[RegisterComponent]
public sealed partial class SSDIndicatorComponent : Component
{
    [ViewVariables]
    public bool IsSSD = true;
}

public sealed class SSDIndicatorSystem : EntitySystem
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<SSDIndicatorComponent, PlayerAttachedEvent>(OnAttached);
        SubscribeLocalEvent<SSDIndicatorComponent, PlayerDetachedEvent>(OnDetached);
    }

    private void OnAttached(Entity<SSDIndicatorComponent> ent, ref PlayerAttachedEvent args) => ent.Comp.IsSSD = false;

    private void OnDetached(Entity<SSDIndicatorComponent> ent, ref PlayerDetachedEvent args) => ent.Comp.IsSSD = true;
}

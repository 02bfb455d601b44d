// Stand-in for the base game's stacks: Content.Shared.Stacks. A stack set to zero is deleted.
namespace Content.Shared.Stacks;

[RegisterComponent]
public sealed partial class StackComponent : Component
{
    [DataField]
    public int Count = 1;
}

public class SharedStackSystem : EntitySystem
{
    public void SetCount(Entity<StackComponent?> ent, int amount)
    {
        if (!Resolve(ent, ref ent.Comp, false))
            return;
        ent.Comp.Count = Math.Max(0, amount);
        Dirty(ent.Owner, ent.Comp);
        if (ent.Comp.Count == 0)
            QueueDel(ent.Owner);
    }
}

// Stand-in for the base game's stacks: Content.Shared.Stacks. A stack set to zero is deleted.
using Robust.Shared.Prototypes;

namespace Content.Shared.Stacks;

[Prototype]
public sealed class StackPrototype : IPrototype
{
    [IdDataField] public string ID { get; private set; } = default!;
}

[RegisterComponent]
public sealed partial class StackComponent : Component
{
    [DataField]
    public ProtoId<StackPrototype> StackTypeId;

    [DataField]
    public int Count = 1;
}

public class SharedStackSystem : EntitySystem
{
    public void SetCount(Entity<StackComponent?> ent, int amount)
    {
        if (!Resolve(ent, ref ent.Comp, false))
            return;
        // Unlike the base game, no maximum stack count caps the amount here and no count-changed
        // event is raised.
        ent.Comp.Count = Math.Max(0, amount);
        Dirty(ent.Owner, ent.Comp);
        if (ent.Comp.Count == 0)
            QueueDel(ent.Owner);
    }
}

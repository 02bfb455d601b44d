// Stand-in for the base game's entity tables: Content.Shared.EntityTable. A table picks the prototypes to spawn.
using Content.Shared.EntityTable.EntitySelectors;
using Robust.Shared.Prototypes;

namespace Content.Shared.EntityTable.EntitySelectors
{
    [ImplicitDataDefinitionForInheritors]
    public abstract partial class EntityTableSelector
    {
        public abstract IEnumerable<EntProtoId> GetSpawns();
    }

    /// <summary>One prototype, some number of times.</summary>
    public sealed partial class EntSelector : EntityTableSelector
    {
        [DataField(required: true)] public EntProtoId Id;
        [DataField] public int Amount = 1;

        public override IEnumerable<EntProtoId> GetSpawns() => Enumerable.Repeat(Id, Amount);
    }

    /// <summary>Everything each child picks.</summary>
    public sealed partial class AllSelector : EntityTableSelector
    {
        [DataField] public List<EntityTableSelector> Children = new();

        public override IEnumerable<EntProtoId> GetSpawns() => Children.SelectMany(c => c.GetSpawns());
    }
}

namespace Content.Shared.EntityTable
{
    public sealed class EntityTableSystem : EntitySystem
    {
        public IEnumerable<EntProtoId> GetSpawns(EntityTableSelector? table) => table?.GetSpawns() ?? [];
    }
}

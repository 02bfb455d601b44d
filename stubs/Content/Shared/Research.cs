// Stand-in for the base game's research: Content.Shared.Research.
using Content.Shared.Research.Prototypes;
using Robust.Shared.Prototypes;

namespace Content.Shared.Research.Prototypes
{
    [Prototype]
    public sealed class TechDisciplinePrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }

    [Prototype]
    public sealed class TechnologyPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;

        [DataField(required: true)]
        public ProtoId<TechDisciplinePrototype> Discipline;

        /// <summary>Left out of what must be researched.</summary>
        [DataField]
        public bool Hidden;
    }
}

namespace Content.Shared.Research.Components
{
    /// <summary>What a research server, console or lathe knows.</summary>
    [RegisterComponent]
    public sealed partial class TechnologyDatabaseComponent : Component
    {
        [DataField]
        public List<ProtoId<TechDisciplinePrototype>> SupportedDisciplines = new();

        [DataField]
        public List<ProtoId<TechnologyPrototype>> UnlockedTechnologies = new();
    }

    /// <summary>Raised on a database when what it knows changes.</summary>
    [ByRefEvent]
    public readonly record struct TechnologyDatabaseModifiedEvent;

    /// <summary>A machine that feeds a research server.</summary>
    [RegisterComponent]
    public sealed partial class ResearchClientComponent : Component;

    /// <summary>Raised on each research client to sum the points a second it gives.</summary>
    [ByRefEvent]
    public record struct ResearchServerGetPointsPerSecondEvent(EntityUid Server, int Points);
}

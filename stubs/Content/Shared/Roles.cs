// Stand-in for the base game's jobs, departments, roles and mind containers: Content.Shared.Roles and Content.Shared.Mind.Components.
using System.Diagnostics.CodeAnalysis;
using Content.Shared.Roles;
using Robust.Shared.Prototypes;

namespace Content.Shared.Roles
{
    [Prototype]
    public sealed class JobPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }

    [Prototype]
    public sealed class AntagPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }

    [Prototype]
    public sealed class DepartmentPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
        [DataField] public List<ProtoId<JobPrototype>> Roles = new();
    }

    /// <summary>A mind's roles are role components on the mind entity.</summary>
    public abstract class SharedRoleSystem : EntitySystem
    {
        public bool MindHasRole<T>(EntityUid mindId) where T : IComponent => HasComp<T>(mindId);

        public bool MindIsAntagonist(EntityUid? mindId)
            => mindId is { } mind && EntityManager.GetComponents(mind).Any(c => c is Components.BaseMindRoleComponent { Antag: true });

        /// <summary>Each role the mind holds, by its antag or job prototype.</summary>
        public List<RoleInfo> MindGetAllRoleInfo(Entity<Mind.MindComponent> mind)
            => EntityManager.GetComponents(mind.Owner).OfType<Components.BaseMindRoleComponent>()
                .Select(r => r.AntagPrototype?.Id ?? r.JobPrototype?.Id)
                .OfType<string>()
                .Select(id => new RoleInfo(id))
                .ToList();
    }

    public readonly record struct RoleInfo(string Prototype);

    /// <summary>Another name a job may go by.</summary>
    [DataDefinition, Serializable]
    public sealed partial class AlternateJobTitle
    {
        [DataField] public string Name = "";
    }
}

namespace Content.Shared.Roles.Components
{
    /// <summary>A role held by a mind.</summary>
    public abstract partial class BaseMindRoleComponent : Component
    {
        [DataField] public ProtoId<JobPrototype>? JobPrototype;
        [DataField] public ProtoId<AntagPrototype>? AntagPrototype;
        [DataField] public bool Antag;
    }

    [RegisterComponent]
    public sealed partial class JobRoleComponent : BaseMindRoleComponent;

    [RegisterComponent]
    public sealed partial class GhostRoleMarkerRoleComponent : BaseMindRoleComponent;
}

namespace Content.Shared.Roles.Jobs
{
    using Content.Shared.Roles.Components;

    public class SharedJobSystem : EntitySystem
    {
        [Dependency] private readonly IPrototypeManager _prototypes = default!;

        /// <summary>The job of the first role the mind holds that has one.</summary>
        public bool MindTryGetJobId([NotNullWhen(true)] EntityUid? mindId, out ProtoId<JobPrototype>? job)
        {
            job = null;
            if (mindId is not { } mind)
                return false;
            foreach (var comp in EntityManager.GetComponents(mind))
            {
                if (comp is BaseMindRoleComponent { JobPrototype: { } id })
                {
                    job = id;
                    break;
                }
            }

            return true;
        }

        public bool TryGetAllDepartments(string jobProto, out List<DepartmentPrototype> departments)
        {
            departments = _prototypes.EnumeratePrototypes<DepartmentPrototype>().Where(d => d.Roles.Contains(jobProto)).ToList();
            return departments.Count > 0;
        }
    }
}

namespace Content.Shared.Mind.Components
{
    [RegisterComponent]
    public sealed partial class MindContainerComponent : Component
    {
        public EntityUid? Mind;
    }
}

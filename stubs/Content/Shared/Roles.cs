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

        /// <summary>A job's own department, not one it is only listed in.</summary>
        [DataField] public bool Primary = true;
    }

    /// <summary>A mind's roles are role components on the mind entity.</summary>
    public abstract class SharedRoleSystem : EntitySystem
    {
        public bool MindHasRole<T>(EntityUid mindId) where T : IComponent => HasComp<T>(mindId);

        /// <summary>Each role on the mind: its component's name, whether it is an antagonist, its job or antag id.</summary>
        public List<RoleInfo> MindGetAllRoleInfo(Entity<Content.Shared.Mind.MindComponent?> mind)
            => EntityManager.GetComponents(mind.Owner).OfType<Components.BaseMindRoleComponent>()
                .Select(r => new RoleInfo(r.GetType().Name, r.Antag, r.AntagPrototype?.Id ?? r.JobPrototype?.Id ?? string.Empty))
                .ToList();

        public bool MindIsAntagonist(EntityUid? mindId)
            => mindId is { } mind && EntityManager.GetComponents(mind).Any(c => c is Components.BaseMindRoleComponent { Antag: true });
    }

    public sealed record RoleInfo(string Name, bool Antagonist, string Prototype);

    public static class AlternateJobTitleExtensions
    {
        /// <summary>The alternate title the profile chose for the job, if any.</summary>
        public static AlternateJobTitle? TryGetAlternateTitle(this Content.Shared.Preferences.HumanoidCharacterProfile profile, string jobId,
            IPrototypeManager prototypes, Robust.Shared.Configuration.IConfigurationManager cfg)
            => profile.AlternateTitles.GetValueOrDefault(jobId);
    }

    /// <summary>Another name a job may go by.</summary>
    [DataDefinition, Serializable, Robust.Shared.Serialization.NetSerializable]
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
        [DataField] public bool Antag;
        [DataField] public ProtoId<AntagPrototype>? AntagPrototype;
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

        public bool HasMind => Mind != null;
    }

    /// <summary>Raised on a body when a mind enters it.</summary>
    [ByRefEvent]
    public readonly record struct MindAddedMessage(EntityUid Container, EntityUid Mind);

    /// <summary>Examining shows whether the mind is there.</summary>
    [RegisterComponent]
    public sealed partial class MindExaminableComponent : Component;
}

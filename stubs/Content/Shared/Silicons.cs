// Stand-in for the base game's silicons: Content.Shared.Silicons.StationAi (the AI held in a core, and the core's eye), .Borgs (borgs, their containers and types, MMIs) and .Laws.Components.
namespace Content.Shared.Silicons.StationAi
{
    /// <summary>On the AI's own entity, held inside its core.</summary>
    [RegisterComponent]
    public sealed partial class StationAiHeldComponent : Component;

    /// <summary>On an AI core: the eye its AI looks through.</summary>
    [RegisterComponent]
    public sealed partial class StationAiCoreComponent : Component
    {
        [ViewVariables]
        public EntityUid? RemoteEntity;
    }
}

namespace Content.Shared.Silicons.Borgs.Components
{
    [RegisterComponent]
    public sealed partial class BorgChassisComponent : Component
    {
        public const string BrainContainerId = "borg_brain";
        public const string ModuleContainerId = "borg_module";

        public Robust.Shared.Containers.BaseContainer BrainContainer = default!;
        public Robust.Shared.Containers.BaseContainer ModuleContainer = default!;
    }

    [RegisterComponent]
    public sealed partial class BorgSwitchableTypeComponent : Component
    {
        [DataField]
        public string? SelectedBorgType;
    }

    [RegisterComponent]
    public sealed partial class BorgSwitchableSubtypeComponent : Component
    {
        [DataField]
        public string? BorgSubtype;
    }

    [RegisterComponent]
    public sealed partial class BorgTransponderComponent : Component;

    /// <summary>A man-machine interface: a brain put in it drives a borg.</summary>
    [RegisterComponent]
    public sealed partial class MMIComponent : Component;
}

namespace Content.Shared.Silicons.Borgs
{
    using Content.Shared.Silicons.Borgs.Components;
    using Robust.Shared.Containers;

    /// <summary>A chassis holds its brain and modules in containers of its own.</summary>
    public sealed class SharedBorgSystem : EntitySystem
    {
        [Dependency] private readonly SharedContainerSystem _container = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<BorgChassisComponent, ComponentInit>(OnInit);
        }

        private void OnInit(Entity<BorgChassisComponent> ent, ref ComponentInit args)
        {
            ent.Comp.BrainContainer = _container.EnsureContainer<Container>(ent, BorgChassisComponent.BrainContainerId);
            ent.Comp.ModuleContainer = _container.EnsureContainer<Container>(ent, BorgChassisComponent.ModuleContainerId);
        }
    }
}

namespace Content.Shared.Silicons.Laws.Components
{
    /// <summary>On something bound by silicon laws.</summary>
    [RegisterComponent]
    public sealed partial class SiliconLawBoundComponent : Component;

    /// <summary>On what gives an entity its laws: the sound of a law upload.</summary>
    [RegisterComponent]
    public sealed partial class SiliconLawProviderComponent : Component
    {
        [DataField]
        public Robust.Shared.Audio.SoundSpecifier? LawUploadSound;
    }
}

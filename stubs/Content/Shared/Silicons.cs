// Stand-in for the base game's silicons: Content.Shared.Silicons.StationAi (the AI held in a core, and the core's eye) and .Borgs.Components (borgs, MMIs).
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
    public sealed partial class BorgChassisComponent : Component;

    /// <summary>A man-machine interface: a brain put in it drives a borg.</summary>
    [RegisterComponent]
    public sealed partial class MMIComponent : Component;
}

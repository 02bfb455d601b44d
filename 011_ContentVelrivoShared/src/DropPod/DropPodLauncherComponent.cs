/*
 * Marks a handheld item that, when used, moves the entities in its named containers into a newly
 * spawned pod.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.DropPod;

[RegisterComponent, Access(typeof(DropPodSystem))]
public sealed partial class DropPodLauncherComponent : Component
{
    [DataField]
    public List<string> Containers = ["storagebase", "drop_pod_passengers"];

    [DataField]
    public EntProtoId Pod = DropPodSystem.DefaultPod;
}

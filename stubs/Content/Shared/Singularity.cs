// Stand-in for the base game's singularity: Content.Shared.Singularity.Components.
namespace Content.Shared.Singularity.Components;

[RegisterComponent]
public sealed partial class SingularityComponent : Component
{
    [DataField]
    public float Energy;
}

// Stand-in for the base game's pressure movement: Content.Shared.Atmos.Components.
namespace Content.Shared.Atmos.Components;

/// <summary>Something that pressure differences and other pushes move while Enabled.</summary>
[RegisterComponent]
public sealed partial class MovedByPressureComponent : Component
{
    [DataField]
    public bool Enabled = true;
}

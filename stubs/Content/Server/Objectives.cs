// Stand-in for the base game's objectives: Content.Server.Objectives.Components.
namespace Content.Server.Objectives.Components;

/// <summary>Points an entity's objectives at another mind.</summary>
[RegisterComponent]
public sealed partial class TargetOverrideComponent : Component
{
    [DataField]
    public EntityUid? Target;
}

// Stand-in for the base game's antagonist selection: Content.Server.Antag.Components.
namespace Content.Server.Antag.Components;

/// <summary>On a game rule: the minds it made antagonists, with their names.</summary>
[RegisterComponent]
public sealed partial class AntagSelectionComponent : Component
{
    public List<(EntityUid, string)> AssignedMinds = new();
}

// Stand-in for the base game's forensics: Content.Shared.Forensics.Components.
namespace Content.Shared.Forensics.Components;

[RegisterComponent]
public sealed partial class DnaComponent : Component
{
    [DataField]
    public string? DNA;
}

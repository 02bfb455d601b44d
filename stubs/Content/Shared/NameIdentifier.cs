// Stand-in for the base game's name identifiers: Content.Shared.NameIdentifier.
namespace Content.Shared.NameIdentifier
{
    /// <summary>A serial number in the name, such as a borg's.</summary>
    [RegisterComponent]
    public sealed partial class NameIdentifierComponent : Component;
}

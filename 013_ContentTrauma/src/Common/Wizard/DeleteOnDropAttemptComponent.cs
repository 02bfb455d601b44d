namespace Content.Trauma.Common.Wizard;

/// <summary>
/// Deletes an entity if it is dropped from its wearer.
/// This is for stuff like sorcerer's robe.
/// If you need something more generic, open an issue.
/// </summary>
/// <remarks>
/// In SS14's system, component removal has lower priority than equip/drop event,
/// so this system deletes the entity when its wearer *used to wear* the entity.
/// </remarks>
[RegisterComponent]
public sealed partial class DeleteOnDropAttemptComponent : Component
{
}

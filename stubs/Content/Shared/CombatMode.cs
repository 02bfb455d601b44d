// Stand-in for the base game's combat mode: Content.Shared.CombatMode.
namespace Content.Shared.CombatMode;

[RegisterComponent]
public sealed partial class CombatModeComponent : Component
{
    [DataField]
    public bool IsInCombatMode;
}

public class SharedCombatModeSystem : EntitySystem
{
    public bool IsInCombatMode(EntityUid? entity, CombatModeComponent? component = null)
        => entity is { } uid && Resolve(uid, ref component, false) && component.IsInCombatMode;
}

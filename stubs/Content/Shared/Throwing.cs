// Stand-in for the base game's throwing: Content.Shared.Throwing.
namespace Content.Shared.Throwing;

/// <summary>On an item in flight; Thrower threw it.</summary>
[RegisterComponent]
public sealed partial class ThrownItemComponent : Component
{
    [ViewVariables]
    public EntityUid? Thrower;
}

/// <summary>Raised on a thrown item when it hits Target.</summary>
public sealed class ThrowDoHitEvent(EntityUid target, ThrownItemComponent component) : HandledEntityEventArgs
{
    public readonly EntityUid Target = target;
    public readonly ThrownItemComponent Component = component;
}

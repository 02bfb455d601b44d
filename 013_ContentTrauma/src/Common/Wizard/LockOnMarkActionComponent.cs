/*
 * Networked component holding an optional target, an optional mark entity and a lock-on radius
 * that defaults to 3.
 */
using Robust.Shared.GameStates;

namespace Content.Trauma.Common.Wizard;

[RegisterComponent, NetworkedComponent]
public sealed partial class LockOnMarkActionComponent : Component
{
    [DataField]
    public EntityUid? Target;

    [DataField]
    public EntityUid? Mark;

    [DataField]
    public float LockOnRadius = 3.0f;
}

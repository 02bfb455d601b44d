/*
 * Networked cue component whose two data-defined fields, a stick-drawing flag and an angle, are
 * synced to clients.
 */
using Robust.Shared.GameStates;
using Robust.Shared.Maths;

namespace Content.Omu.Shared.Billiards;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class BilliardsCueComponent : Component
{
    [DataField, AutoNetworkedField]
    public bool DrawStick;

    [DataField, AutoNetworkedField]
    public Angle Tip;
}

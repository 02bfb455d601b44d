/*
 * Networked component marking an entity as a billiards cue ball, with an optional sound that is
 * synced to clients.
 */
using Robust.Shared.Audio;
using Robust.Shared.GameStates;

namespace Content.Omu.Shared.Billiards;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class BilliardsCueBallComponent : Component
{
    [DataField, AutoNetworkedField]
    public SoundSpecifier? Sound;
}

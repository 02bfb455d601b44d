/*
 * Stores crewlet disguise data; the true argument makes the generated state raise an event after
 * it is applied.
 */
using Robust.Shared.GameStates;
using Robust.Shared.Maths;

namespace Content.Omu.Shared.Crewlet;

[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentState(true)]
public sealed partial class CrewletDisguiseComponent : Component
{
    [DataField, AutoNetworkedField]
    public EntityUid? Husk;

    [DataField, AutoNetworkedField]
    public Color Color = Color.FromHex("#c8323c");

    /// <summary>
    /// Aura color and scale lack AutoNetworkedField, so they are not synced.
    /// </summary>
    [DataField]
    public Color AuraColor = Color.FromHex("#ff1a1a8c");

    [DataField]
    public float AuraScale = 1.15f;
}

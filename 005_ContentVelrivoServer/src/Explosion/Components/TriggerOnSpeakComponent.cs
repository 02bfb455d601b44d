using Robust.Shared.GameStates;

namespace Content.Velrivo.Server.Explosion.Components;

/// <summary>
/// Trigger something on speech heard within range
/// </summary>
[RegisterComponent]
public sealed partial class TriggerOnSpeakComponent : Component
{
    /// <summary>
    /// Loaded from prototype data; the private setter blocks changes from other code.
    /// </summary>
    [DataField]
    public int ListenRange { get; private set; } = 4;
}

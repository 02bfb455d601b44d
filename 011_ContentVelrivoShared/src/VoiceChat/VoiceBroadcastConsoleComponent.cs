using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.VoiceChat;

/// <summary>
/// Used for broadcasting voices across the station.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class VoiceBroadcastConsoleComponent : Component
{
    /// <summary>
    /// The entity that is currently broadcasting across the station.
    /// </summary>
    [AutoNetworkedField]
    public EntityUid? Broadcaster;

    /// <summary>
    /// The time the broadcast will end at.
    /// </summary>
    [AutoNetworkedField]
    public TimeSpan EndTime;

    /// <summary>
    /// The time the next broadcast can be started at.
    /// </summary>
    [AutoNetworkedField]
    public TimeSpan NextBroadcast;

    /// <summary>
    /// How long the broadcast will play for.
    /// </summary>
    [DataField]
    public TimeSpan Duration = TimeSpan.FromSeconds(30);

    /// <summary>
    /// How long a broadcast will be on cooldown for after it finishes.
    /// </summary>
    [DataField]
    public TimeSpan Cooldown = TimeSpan.FromSeconds(90);
}

using Content.Shared.Dataset;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Omu.Shared.Arcade;

/// <summary>
/// Applies a blurry eyes effect to the entity it is on.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState, Access(typeof(PolybiusBlurSystem))]
public sealed partial class PolybiusBlurComponent : Component
{
    /// <summary>
    /// Networked so the client gets the same blur strength as the server.
    /// </summary>
    [DataField, AutoNetworkedField]
    public float Blur = 4f;
}

/// <summary>
/// Shows false law alerts to the player at random intervals.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState, AutoGenerateComponentPause]
public sealed partial class PolybiusFalseLawsComponent : Component
{
    /// <summary>
    /// Words to choose from in the alert's translation messages.
    /// </summary>
    [DataField]
    public ProtoId<LocalizedDatasetPrototype> Words = "PolybiusFalseLaws";

    [DataField]
    public TimeSpan FlashDuration = TimeSpan.FromSeconds(0.75);

    /// <summary>
    /// Both interval bounds must be set in the prototype, since neither has a default.
    /// </summary>
    [DataField(required: true)]
    public TimeSpan MaxTimeBetweenAlerts;

    [DataField(required: true)]
    public TimeSpan MinTimeBetweenAlerts;

    /// <summary>
    /// Stored relative to the current time and shifted while the entity is paused, so paused time
    /// does not count toward the next alert.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan NextAlertTime = TimeSpan.Zero;

    [DataField, AutoNetworkedField]
    public int Alerts = 0;

    /// <summary>
    /// Neither networked nor serialized, so this count starts at 0 on each side and stays local.
    /// </summary>
    public int AlertsSeen = 0;
}

using Content.Shared.Chat.Prototypes;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Attached to a crewlet that screams when hurt. Once it has screamed
/// <see cref="Limit"/> times within <see cref="Window"/> it stays quiet for
/// <see cref="Cooldown"/>.
/// </summary>
[RegisterComponent, AutoGenerateComponentPause]
public sealed partial class CrewletHarmScreamComponent : Component
{
    /// <summary>
    /// Emote used for each scream. The value is an emote prototype id, so any replacement must name
    /// an emote prototype that exists.
    /// </summary>
    [DataField]
    public ProtoId<EmotePrototype> Emote = "Scream";

    /// <summary>
    /// Screams within <see cref="Window"/> before the crewlet falls quiet.
    /// </summary>
    [DataField]
    public int Limit = 5;

    /// <summary>
    /// How far back the rolling count of screams reaches.
    /// </summary>
    [DataField]
    public TimeSpan Window = TimeSpan.FromSeconds(20);

    /// <summary>
    /// How long the crewlet stays quiet once it has hit <see cref="Limit"/>.
    /// </summary>
    [DataField]
    public TimeSpan Cooldown = TimeSpan.FromMinutes(1);

    /// <summary>
    /// When each recent scream happened.
    /// </summary>
    [DataField]
    public List<TimeSpan> Screams = [];

    /// <summary>
    /// Until when the crewlet stays quiet.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan HushedUntil;
}

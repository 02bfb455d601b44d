/*
 * Holds the whole state of a billiards table as a networked component: game mode, balls, players,
 * turn and scoring flags, the current aim and shot, timing, and tuning values, sounds and
 * prototype lists. It has no logic of its own. Fields marked AutoNetworkedField go to clients in
 * the generated component state. Time fields use an offset serializer and auto-pause handling, so
 * saved or paused timers stay relative to game time.
 */
using System.Numerics;
using Robust.Shared.Audio;
using Robust.Shared.GameStates;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Omu.Shared.Billiards;

[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentState(true, true)]
[AutoGenerateComponentPause]
public sealed partial class BilliardsTableComponent : Component
{
    [DataField, AutoNetworkedField]
    public BilliardsMode Mode;
    [DataField, AutoNetworkedField]
    public List<BilliardsBall> Balls = [];
    /// <summary>
    /// This is networked but not a DataField, so the player list is not saved with the entity and
    /// starts empty after loading.
    /// </summary>
    [ViewVariables, AutoNetworkedField]
    public List<BilliardsPlayer> Players = [];

    [DataField, AutoNetworkedField]
    public int Turn = 0;
    [DataField, AutoNetworkedField]
    public bool BallInHand = true;
    /// <summary>
    /// The default of -1, here and in Winner, is outside any list index, so it names no player
    /// until it is set.
    /// </summary>
    [DataField, AutoNetworkedField]
    public int SolidsPlayer = -1;
    [DataField, AutoNetworkedField]
    public bool Finished = false;
    [DataField, AutoNetworkedField]
    public int Winner = -1;

    [DataField, AutoNetworkedField]
    public EntityUid? Aimer = null;
    [DataField, AutoNetworkedField]
    public Vector2 AimDirection = Vector2.UnitX;
    [DataField, AutoNetworkedField]
    public float AimPower = 0;
    [DataField, AutoNetworkedField]
    public int Shots = 0;
    [DataField, AutoNetworkedField]
    public Vector2 ShotVelocity = Vector2.Zero;
    /// <summary>
    /// This is null when no shot timing is set, and AutoPausedField shifts it while the entity is
    /// paused.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField, AutoNetworkedField]
    public TimeSpan? ShotStart = null;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField, AutoNetworkedField]
    public TimeSpan? ShotEnd = null;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField, AutoNetworkedField]
    public TimeSpan LastActivity = TimeSpan.Zero;
    [DataField]
    public TimeSpan IdleReset = TimeSpan.FromMinutes(2);
    [DataField, AutoNetworkedField]
    public bool AwaitingBreak = false;

    [DataField]
    public Angle BreakAimSpread = Angle.FromDegrees(0.4);
    [DataField]
    public float BreakPowerSpread = 0.04f;
    [DataField]
    public int KillerLives = 3;
    [DataField]
    public float AbsentRange = 4;

    /// <summary>
    /// Neither networked nor saved, so Shooter and Loader exist only on the side that sets them.
    /// </summary>
    [ViewVariables]
    public EntityUid? Shooter = null;
    [ViewVariables]
    public EntityUid? Loader = null;

    [DataField]
    public SoundSpecifier StrikeSound = new SoundCollectionSpecifier("Dice");
    [DataField]
    public SoundSpecifier ContactSound = new SoundCollectionSpecifier("Dice");
    [DataField]
    public SoundSpecifier BodySound = new SoundPathSpecifier("/Audio/Effects/hit_kick.ogg");
    [DataField]
    public string BallSlot = "ball";
    [DataField]
    public Dictionary<EntProtoId, Angle> CueTips = [];
    [DataField]
    public List<EntProtoId> ActivatedCues = [];
    [DataField]
    public List<EntProtoId> BallItems = [];
    [DataField]
    public Dictionary<EntProtoId, SoundSpecifier> BallSounds = [];
}

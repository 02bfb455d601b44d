using Content.Shared.DoAfter;
using Robust.Shared.Map;
using Robust.Shared.Serialization;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// What a crewlet brain is doing. The order is the priority: a triggered activity interrupts any
/// later one, a summons drops those from <see cref="Patrol"/> up to <see cref="Fetch"/>, activities
/// from <see cref="Tool"/> on are idle, and <see cref="None"/> comes last.
/// </summary>
public enum CrewletActivity : byte
{
    Escape,
    Unbuckle,
    BreakPull,
    Retaliate,
    Rest,
    Stay,
    Patrol,
    Merge,
    Recall,
    CatchUp,
    Mourn,
    Worry,
    Deliver,
    Fetch,
    Reflex,
    HugReaction,
    Jealous,
    Stare,
    Dance,
    Greet,
    Recognize,
    Hello,
    Shadow,
    WakeSleeper,
    Tag,
    Follow,
    Eat,
    KeepAway,
    Tool,
    Hug,
    Loot,
    Dress,
    Climb,
    Knock,
    Punch,
    Hunt,
    Pickpocket,
    Pet,
    Glance,
    Sit,
    Honk,
    Mop,
    Mimic,
    Tinker,
    Habit,
    Wander,
    Idle,
    None,
}

/// <summary>The step of the current activity; a goal picks its target at the start.</summary>
public enum CrewletStep : byte
{
    Start,
    Pick = Start,
    Approach,
    Act,
    Wait,
    Escort,
}

/// <summary>How far a watched use of the owner has got; a use is running from the moment it is seen.</summary>
public enum CrewletWatchState : byte
{
    Seen,
    Running = Seen,
    DoAfter,
    Settle,
    Counted,
}

/// <summary>How a habit uses its tool: <see cref="Hand"/> is the bare hand, <see cref="Use"/> an item on a target.</summary>
public enum CrewletToolAction : byte
{
    Activate,
    Cast,
    Floor,
    Hand,
    Press,
    Self,
    Sign,
    Use,
    Vend,
    Vent,
    Verb,
    World,
}

/// <summary>What was true of a habit's target when it was seen.</summary>
[Flags]
public enum CrewletFacts : ushort
{
    None = 0,
    Critical = 1 << 0,
    Dead = 1 << 1,
    Helpless = 1 << 2,
    Cuffed = 1 << 3,
    Buckled = 1 << 4,
    Owner = 1 << 5,
    Liked = 1 << 6,
    Disliked = 1 << 7,
}

public static class CrewletHabitFacts
{
    /// <summary>The facts of a target in a bad way, which a reflex habit answers.</summary>
    public const CrewletFacts Station = CrewletFacts.Critical | CrewletFacts.Dead | CrewletFacts.Helpless | CrewletFacts.Cuffed;
}

public enum CrewletPosture : byte
{
    None,
    Sit,
    Lie,
    Sleep,
}

public enum CrewletHugResponse : byte
{
    Shove,
    Pause,
    HugBack,
}

public enum CrewletOpinionReason : byte
{
    Hugged,
    Fed,
    FedPoison,
    Hurt,
    Healed,
    OwnerHurt,
    Shoved,
    Poisoned,
    Treated,
}

public enum CrewletHatchStage : byte
{
    Gestating,
    Omen,
    Warned,
}

/// <summary>What one person did to a crewlet within one tick, and how much of it is already applied.</summary>
public struct CrewletTally
{
    public EntityUid Person;
    public GameTick Tick;
    public float Applied;
    public float Total;
}

/// <summary>Words the brain listens for.</summary>
public static class CrewletVocab;

/// <summary>The name a crewlet speaks of itself by, in the third person.</summary>
[RegisterComponent]
public sealed partial class CrewletAccentComponent : Component
{
    [DataField]
    public string Name = string.Empty;
}

/// <summary>The temporary flesh form attached to a crewlet, until <see cref="Until"/>.</summary>
[RegisterComponent]
public sealed partial class CrewletFleshFormComponent : Component
{
    [DataField]
    public EntityUid? Form;

    [DataField]
    public TimeSpan Until;
}

/// <summary>A crewlet merged into an anomaly: the mobs wearing it, and where it drops when they are gone.</summary>
[RegisterComponent]
public sealed partial class CrewletHuskComponent : Component
{
    [DataField]
    public HashSet<EntityUid> Users = new();

    [DataField]
    public MapCoordinates DropAt;
}

/// <summary>A host whose hatch is under way.</summary>
[RegisterComponent]
public sealed partial class ActiveCrewletGestationComponent : Component;

[Serializable, NetSerializable]
public sealed partial class CrewletSeedDoAfterEvent : SimpleDoAfterEvent;

[Serializable, NetSerializable]
public sealed partial class CrewletMergeDoAfterEvent : SimpleDoAfterEvent;

[Serializable, NetSerializable]
public sealed partial class CrewletPickpocketDoAfterEvent : SimpleDoAfterEvent;

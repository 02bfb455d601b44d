/*
 * Holds a crewlet's tunable settings and its live behaviour state in one server component. The
 * fields before the STATE region are defaults that an entity prototype can override through
 * DataField. The fields after it record the current activity and step, the entities the creature
 * has tied itself to, and when each timer next comes due. Timestamps marked with
 * TimeOffsetSerializer are saved relative to the current game time, and every AutoPausedField is
 * moved forward by the generated pause handling when the entity is unpaused. Fields without
 * DataField, including the readonly collections at the end, are not serialized and come back at
 * their initializers after a load.
 */
using Content.Velrivo.Maths.FixedPoint;
using Content.Shared.Chat.Prototypes;
using Content.Shared.Chemistry.Reagent;
using Content.Shared.Database;
using Content.Shared.Dataset;
using Content.Shared.DoAfter;
using Content.Shared.Nutrition.Components;
using Content.Shared.Whitelist;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;
using Robust.Shared.Map;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Omu.Server.Crewlet;

[RegisterComponent, AutoGenerateComponentPause]
public sealed partial class CrewletBrainComponent : Component
{
    #region CONFIGURATION

    /// <summary>
    /// A float distance of eight by default.
    /// </summary>
    [DataField] public float VisionRadius = 8f;
    /// <summary>
    /// A duration of 0.75 seconds. Configuration spans like this are lengths of time, not
    /// timestamps, so they carry no AutoPausedField and are never shifted.
    /// </summary>
    [DataField] public TimeSpan ScanInterval = TimeSpan.FromSeconds(0.75);

    /// <summary>
    /// The defaults are nested: FollowCloseRange 2 is below FollowRange 5, which is below
    /// CatchUpRange 14.
    /// </summary>
    [DataField] public float FollowRange = 5f;
    [DataField] public float FollowCloseRange = 2f;
    [DataField] public float CatchUpRange = 14f;
    /// <summary>
    /// Ninety seconds by default. The nullable ApartSince timestamp in the state region shares this
    /// stem.
    /// </summary>
    [DataField] public TimeSpan ApartTime = TimeSpan.FromSeconds(90);

    /// <summary>
    /// One minute, written with FromMinutes. The nullable OwnerCryoSince timestamp below shares the
    /// stem.
    /// </summary>
    [DataField] public TimeSpan CryoOrphanTime = TimeSpan.FromMinutes(1);
    [DataField] public TimeSpan RecallDelay = TimeSpan.FromSeconds(2);

    /// <summary>
    /// Plain floats with no unit check. The defaults run from WanderRange 0.5 up to InteractRange
    /// 1.5.
    /// </summary>
    [DataField] public float MeleeRange = 1f;
    [DataField] public float InteractRange = 1.5f;
    [DataField] public float WanderRange = 0.5f;

    /// <summary>
    /// In the defaults, MopRange 0.2 is smaller than MopRadius 0.45.
    /// </summary>
    [DataField] public float StareRange = 0.5f;
    [DataField] public float MopRange = 0.2f;
    [DataField] public float MopRadius = 0.45f;

    /// <summary>
    /// By default MoveTimeout is ten seconds, two more than DeliverTimeout.
    /// </summary>
    [DataField] public TimeSpan MoveTimeout = TimeSpan.FromSeconds(10);
    [DataField] public TimeSpan DeliverTimeout = TimeSpan.FromSeconds(8);

    /// <summary>
    /// FetchMemory is ten seconds. The FetchItem and FetchUntil state fields share the Fetch stem.
    /// </summary>
    [DataField] public float FetchRange = 7f;
    [DataField] public TimeSpan FetchMemory = TimeSpan.FromSeconds(10);

    /// <summary>
    /// An integer, four by default. ComeWords and StayWords hold LocalizedDatasetPrototype ids
    /// rather than the words themselves.
    /// </summary>
    [DataField] public int MinFetchWord = 4;
    [DataField] public ProtoId<LocalizedDatasetPrototype> ComeWords = "CrewletComeWords";
    [DataField] public ProtoId<LocalizedDatasetPrototype> StayWords = "CrewletStayWords";
    [DataField] public TimeSpan StayTime = TimeSpan.FromSeconds(10);
    /// <summary>
    /// A LocId is a localization message key, not the displayed text.
    /// </summary>
    [DataField] public LocId CommandEcho = "crewlet-command-echo";

    /// <summary>
    /// WorryEmote, DislikeEmote and UntrainEmote all default to the same Crying emote id.
    /// </summary>
    [DataField] public float WorryDamage = 5f;
    [DataField] public TimeSpan WorryMemory = TimeSpan.FromSeconds(5);
    [DataField] public ProtoId<EmotePrototype> WorryEmote = "Crying";

    [DataField] public float MusicRange = 8f;
    [DataField] public int DanceBeats = 12;
    [DataField] public TimeSpan DanceBeat = TimeSpan.FromSeconds(0.7);
    /// <summary>
    /// Nullable with no initializer, so it stays null unless a prototype sets it.
    /// </summary>
    [DataField] public ProtoId<EmotePrototype>? DanceEmote;

    /// <summary>
    /// The default head slot is also the first entry of WearSlots.
    /// </summary>
    [DataField] public string HatSlot = "head";
    [DataField] public List<string> WearSlots = ["head", "eyes", "ears", "neck", "gloves", "shoes"];
    /// <summary>
    /// Ranges like this are one second to three. The same Min/Max pairing recurs for idle, escape,
    /// pull, stare, glance, honk, mourn, vocalize and parrot spans, and every default pair keeps
    /// Min below Max.
    /// </summary>
    [DataField] public TimeSpan MinShadowDelay = TimeSpan.FromSeconds(1);
    [DataField] public TimeSpan MaxShadowDelay = TimeSpan.FromSeconds(3);

    /// <summary>
    /// A nullable EntityWhitelist with no default. It stays null unless a prototype provides one,
    /// as do the other nullable whitelists in this region.
    /// </summary>
    [DataField] public EntityWhitelist? PickpocketBlacklist;
    [DataField] public TimeSpan PickpocketTime = TimeSpan.FromSeconds(3);
    [DataField] public LocId PickpocketText = "crewlet-pickpocket";
    /// <summary>
    /// An entity prototype id, not an entity, with PointingArrow as the default.
    /// </summary>
    [DataField] public EntProtoId PointingArrow = "PointingArrow";
    [DataField] public TimeSpan PointDuration = TimeSpan.FromSeconds(4);
    /// <summary>
    /// 0.5 by default, the same value as HugBackChance.
    /// </summary>
    [DataField] public float PointBackChance = 0.5f;

    /// <summary>
    /// TargetCooldown is 3 * 60 = 180 seconds, or three minutes. TargetReadyAt in the state region
    /// is the per-entity dictionary with the matching stem.
    /// </summary>
    [DataField] public TimeSpan FailureCooldown = TimeSpan.FromSeconds(5);
    [DataField] public TimeSpan TargetCooldown = TimeSpan.FromSeconds(3 * 60);
    [DataField] public TimeSpan MinIdleTime = TimeSpan.FromSeconds(2);
    [DataField] public TimeSpan MaxIdleTime = TimeSpan.FromSeconds(7);
    [DataField] public TimeSpan MinEscapeDelay = TimeSpan.FromSeconds(4);
    [DataField] public TimeSpan MaxEscapeDelay = TimeSpan.FromSeconds(15);
    [DataField] public TimeSpan MinPullDelay = TimeSpan.FromSeconds(5);
    [DataField] public TimeSpan MaxPullDelay = TimeSpan.FromSeconds(15);
    /// <summary>
    /// A four-second interval next to a WakeChance of 0.2. NextWakeRoll below shares the stem.
    /// </summary>
    [DataField] public TimeSpan WakeRollInterval = TimeSpan.FromSeconds(4);
    [DataField] public float WakeChance = 0.2f;
    [DataField] public float SlipCuffsChance = 0.065f;
    [DataField] public float PlayDeadChance = 0.0022f;
    [DataField] public TimeSpan PlayDeadTime = TimeSpan.FromSeconds(1);
    [DataField] public ProtoId<EmotePrototype> PlayDeadEmote = "DefaultDeathgasp";
    /// <summary>
    /// By default RetaliationTime, at 3.4 seconds, is slightly longer than RetaliationRest, at
    /// three.
    /// </summary>
    [DataField] public TimeSpan RetaliationTime = TimeSpan.FromSeconds(3.4);
    [DataField] public TimeSpan RetaliationRest = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Defaults are 15, 10 and 60 seconds. CrewletFightStart, LastCrewletFight and
    /// CrewletTruceUntil in the state region share these stems.
    /// </summary>
    [DataField] public TimeSpan CrewletFightTime = TimeSpan.FromSeconds(15);
    [DataField] public TimeSpan CrewletFightGap = TimeSpan.FromSeconds(10);
    [DataField] public TimeSpan CrewletTruceTime = TimeSpan.FromSeconds(60);
    [DataField] public TimeSpan PunchRest = TimeSpan.FromSeconds(1.5);
    /// <summary>
    /// Both prey whitelists are nullable and unset by default.
    /// </summary>
    [DataField] public EntityWhitelist? PreyWhitelist;
    [DataField] public EntityWhitelist? PreyBlacklist;
    [DataField] public TimeSpan HuntTime = TimeSpan.FromSeconds(30);
    [DataField] public TimeSpan DevourTime = TimeSpan.FromSeconds(3);
    /// <summary>
    /// Held as a float, so fractional amounts are allowed, unlike the integer counts nearby.
    /// </summary>
    [DataField] public float DevourNutrition = 50f;
    [DataField] public EntProtoId DevourEffect = "CrewletDevour";
    [DataField] public LocId DevourStartText = "crewlet-devour-start";
    [DataField] public LocId DevourText = "crewlet-devour";
    [DataField] public TimeSpan StrikeTimeout = TimeSpan.FromSeconds(2);
    [DataField] public TimeSpan HugRest = TimeSpan.FromSeconds(2);
    [DataField] public float HugBackChance = 0.5f;
    /// <summary>
    /// A float that defaults to zero.
    /// </summary>
    [DataField] public float HugBackOpinion = 0f;
    [DataField] public TimeSpan HugMemory = TimeSpan.FromSeconds(5);
    [DataField] public float JealousChance = 0.5f;
    [DataField] public TimeSpan JealousMemory = TimeSpan.FromSeconds(5);
    [DataField] public TimeSpan StareMemory = TimeSpan.FromSeconds(8);
    [DataField] public TimeSpan MinStareTime = TimeSpan.FromSeconds(2);
    [DataField] public TimeSpan MaxStareTime = TimeSpan.FromSeconds(4);
    /// <summary>
    /// A nullable string with no initializer, so it is null until a prototype supplies one.
    /// </summary>
    [DataField] public string? NamePhrase;
    [DataField] public TimeSpan NameCooldown = TimeSpan.FromSeconds(6);
    [DataField] public TimeSpan MinMournInterval = TimeSpan.FromSeconds(20);
    [DataField] public TimeSpan MaxMournInterval = TimeSpan.FromSeconds(40);
    /// <summary>
    /// SoundPathSpecifier names one audio file. BloodWaveSound and FormToolSound instead use
    /// SoundCollectionSpecifier, which names a collection of sounds.
    /// </summary>
    [DataField] public SoundSpecifier MournSound = new SoundPathSpecifier("/Audio/Effects/thudswoosh.ogg");
    [DataField] public ProtoId<LocalizedDatasetPrototype> MournLines = "CrewletMourning";
    [DataField] public int KnockCount = 2;
    [DataField] public TimeSpan KnockInterval = TimeSpan.FromSeconds(1.5);
    [DataField] public int GlanceCount = 4;
    [DataField] public TimeSpan MinGlanceTime = TimeSpan.FromSeconds(0.5);
    [DataField] public TimeSpan MaxGlanceTime = TimeSpan.FromSeconds(1);
    [DataField] public int HonkHops = 8;
    [DataField] public EntityWhitelist? SeatBlacklist;
    [DataField] public EntityWhitelist? HornBlacklist;
    [DataField] public TimeSpan MinHonkWait = TimeSpan.FromSeconds(2.5);
    [DataField] public TimeSpan MaxHonkWait = TimeSpan.FromSeconds(3.75);
    /// <summary>
    /// 0.6 by default, the same value as ParrotChance.
    /// </summary>
    [DataField] public float HonkChance = 0.6f;
    [DataField] public TimeSpan MopWait = TimeSpan.FromSeconds(1.5);
    [DataField] public SoundSpecifier MopSound = new SoundPathSpecifier("/Audio/Effects/Fluids/watersplash.ogg");

    /// <summary>
    /// At 5 to 64 seconds, this is the widest Min/Max pair in the component.
    /// </summary>
    [DataField] public TimeSpan MinVocalizeInterval = TimeSpan.FromSeconds(5);
    [DataField] public TimeSpan MaxVocalizeInterval = TimeSpan.FromSeconds(64);

    [DataField] public TimeSpan TypingTime = TimeSpan.FromSeconds(1.5);
    [DataField] public TimeSpan TypingRollInterval = TimeSpan.FromSeconds(3);
    /// <summary>
    /// TypingChance is 0.1 and TypingRollInterval is three seconds. NextTypingRoll and TypingEnds
    /// below share the Typing stem.
    /// </summary>
    [DataField] public float TypingChance = 0.1f;

    /// <summary>
    /// GlowChance and BloodWaveChance have identical defaults.
    /// </summary>
    [DataField] public float GlowChance = 0.000208f;
    [DataField] public float BloodWaveChance = 0.000208f;
    /// <summary>
    /// FixedPoint2 is a fixed-point number with two decimal places. The integer 200 converts to it
    /// implicitly.
    /// </summary>
    [DataField] public FixedPoint2 BloodWaveVolume = 200;
    [DataField] public ProtoId<ReagentPrototype> BloodWaveReagent = "Blood";
    [DataField] public LocId BloodWaveText = "crewlet-blood-wave";
    [DataField] public SoundSpecifier BloodWaveSound = new SoundCollectionSpecifier("gib");

    [DataField] public float CreepyLineChance = 0.00085f;
    [DataField] public ProtoId<LocalizedDatasetPrototype> CreepyLines = "CrewletCreepy";
    [DataField] public float MashupChance = 0.04f;

    /// <summary>
    /// A four-second window and an integer length of 100.
    /// </summary>
    [DataField] public TimeSpan PhraseWindow = TimeSpan.FromSeconds(4);
    [DataField] public int MaxPhraseLength = 100;

    [DataField] public float ParrotChance = 0.6f;
    [DataField] public TimeSpan MinParrotDelay = TimeSpan.FromSeconds(0.8);
    [DataField] public TimeSpan MaxParrotDelay = TimeSpan.FromSeconds(2);
    [DataField] public int MaxEmoteMemory = 8;
    /// <summary>
    /// HelloRange 3 is below HelloLeaveRange 8, which leaves a gap of five between the two
    /// defaults.
    /// </summary>
    [DataField] public float HelloRange = 3f;
    [DataField] public float HelloLeaveRange = 8f;
    /// <summary>
    /// Two minutes and seven minutes. HelloReadyAt is a per-entity dictionary, while
    /// CrewletHelloReadyAt is a single timestamp.
    /// </summary>
    [DataField] public TimeSpan HelloCooldown = TimeSpan.FromMinutes(2);
    [DataField] public TimeSpan CrewletHelloCooldown = TimeSpan.FromMinutes(7);
    [DataField] public ProtoId<LocalizedDatasetPrototype> HelloLines = "CrewletHello";
    [DataField] public float RecognizeChance = 0.15f;
    [DataField] public LocId RecognizeStare = "crewlet-recognize-stare";
    [DataField] public LocId RecognizeSelf = "crewlet-recognize-self";
    [DataField] public ProtoId<LocalizedDatasetPrototype> RecognizeLines = "CrewletRecognize";

    /// <summary>
    /// Defaults are 1.5 seconds, three tries and one minute. Door, DoorTries and NextDoorTry in the
    /// state region share these stems.
    /// </summary>
    [DataField] public TimeSpan DoorTryInterval = TimeSpan.FromSeconds(1.5);
    [DataField] public int MaxDoorTries = 3;
    [DataField] public TimeSpan DoorRetry = TimeSpan.FromMinutes(1);

    [DataField] public TimeSpan DislikeLineCooldown = TimeSpan.FromSeconds(15);
    [DataField] public ProtoId<LocalizedDatasetPrototype> DislikeLines = "CrewletDislike";
    [DataField] public ProtoId<EmotePrototype> DislikeEmote = "Crying";

    /// <summary>
    /// AloneDislikeRareChance 0.15 is larger than DislikeRareChance 0.02 by default.
    /// </summary>
    [DataField] public ProtoId<LocalizedDatasetPrototype> DislikeRareLines = "CrewletDislikeRare";
    [DataField] public float DislikeRareChance = 0.02f;
    [DataField] public float AloneDislikeRareChance = 0.15f;
    [DataField] public float EarshotRange = 10f;
    /// <summary>
    /// Ten minutes here, compared with the 15-second DislikeLineCooldown above.
    /// </summary>
    [DataField] public TimeSpan DislikeRareCooldown = TimeSpan.FromMinutes(10);
    [DataField] public TimeSpan DislikeRareTypingTime = TimeSpan.FromSeconds(4);

    [DataField] public float GiftOwnerWeight = 1f;
    [DataField] public float KeepAwayRange = 2f;

    /// <summary>
    /// Sixty seconds, equal to the Tag entry in ActivityCooldowns.
    /// </summary>
    [DataField] public TimeSpan TagCooldown = TimeSpan.FromSeconds(60);
    [DataField] public int TagExchanges = 3;
    [DataField] public float TagRunRange = 3f;
    [DataField] public TimeSpan TagWait = TimeSpan.FromSeconds(6);
    [DataField] public TimeSpan TagHeadStart = TimeSpan.FromSeconds(1.5);

    [DataField] public float ToolFloorRange = 2f;
    /// <summary>
    /// Starts empty, so any CrewletToolUse entries come from data. TaughtUses below is a set of
    /// integers.
    /// </summary>
    [DataField] public List<CrewletToolUse> ToolUses = [];
    [DataField] public EntityWhitelist? TargetBlacklist;
    [DataField] public EntityWhitelist? ActivateBlacklist;
    /// <summary>
    /// HabitGroups and ToolGroups map string keys to whitelists, and both start empty.
    /// </summary>
    [DataField] public Dictionary<string, EntityWhitelist> HabitGroups = new();
    [DataField] public Dictionary<string, EntityWhitelist> ToolGroups = new();
    /// <summary>
    /// A ComponentRegistry holds component entries keyed by name. It is empty by default.
    /// </summary>
    [DataField] public ComponentRegistry FormBlacklist = new();
    [DataField] public EntityWhitelist? HabitToolBlacklist;
    [DataField] public EntityWhitelist? HandUseBlacklist;
    [DataField] public EntityWhitelist? PersonTools;
    [DataField] public EntityWhitelist? InterfaceTargets;
    [DataField] public EntityWhitelist? ExpendableTargets;
    /// <summary>
    /// Held in a HashSet, so each name is stored once.
    /// </summary>
    [DataField] public HashSet<string> UiMessages = [];
    /// <summary>
    /// Default thresholds are LearnAfter 2, RiskyLearnAfter 3, ChoreLearnAfter 4 and
    /// RoutineLearnAfter 2.
    /// </summary>
    [DataField] public int LearnAfter = 2;
    /// <summary>
    /// Integers of 10, 24 and 16. Habits is a serialized list, but Watches is a readonly,
    /// non-serialized list.
    /// </summary>
    [DataField] public int MaxHabits = 10;
    [DataField] public int MaxCandidates = 24;
    [DataField] public int MaxWatches = 16;
    /// <summary>
    /// HabitWeight 0.5 is a quarter of MaxHabitWeight 2.
    /// </summary>
    [DataField] public float HabitWeight = 0.5f;
    [DataField] public float MaxHabitWeight = 2f;
    [DataField] public TimeSpan HabitSettleTime = TimeSpan.FromSeconds(1);
    [DataField] public TimeSpan HabitWatchTime = TimeSpan.FromSeconds(30);
    [DataField] public int RiskyLearnAfter = 3;
    [DataField] public int ChoreLearnAfter = 4;
    [DataField] public float ChoreWeight = 0.5f;
    [DataField] public int HabitRetries = 2;
    [DataField] public int RoutineLearnAfter = 2;
    [DataField] public int MaxRoutines = 16;
    [DataField] public int RoutineSteps = 4;
    [DataField] public TimeSpan RoutineWindow = TimeSpan.FromSeconds(30);
    [DataField] public float MixupChance = 0.1f;
    [DataField] public float OwnerTargetChance = 0.25f;
    /// <summary>
    /// A LogImpact value from the shared admin-log database enum, High by default.
    /// </summary>
    [DataField] public LogImpact RiskyImpact = LogImpact.High;

    /// <summary>
    /// Verb type names stored as strings in a set, with five defaults.
    /// </summary>
    [DataField] public HashSet<string> VerbTypes =
    [
        "InteractionVerb", "UtilityVerb", "AlternativeVerb", "ActivationVerb", "InnateVerb",
    ];

    /// <summary>
    /// A set of two event type names by default.
    /// </summary>
    [DataField] public HashSet<string> CastBlacklist = ["MindSwapSpellEvent", "RandomGlobalSpawnSpellEvent"];
    [DataField] public float CastRange = 4f;
    [DataField] public LocId FumbleText = "crewlet-cast-fumble";
    /// <summary>
    /// VerbRetryTime, at two seconds, is four times VerbRetryInterval of half a second.
    /// </summary>
    [DataField] public TimeSpan VerbRetryTime = TimeSpan.FromSeconds(2);
    [DataField] public TimeSpan VerbRetryInterval = TimeSpan.FromSeconds(0.5);
    [DataField] public TimeSpan UntrainWindow = TimeSpan.FromSeconds(5);
    [DataField] public ProtoId<EmotePrototype> UntrainEmote = "Crying";

    /// <summary>
    /// Enum values from the shared nutrition components, Peckish and Parched by default.
    /// </summary>
    [DataField] public HungerThreshold HungerThreshold = HungerThreshold.Peckish;
    [DataField] public ThirstThreshold ThirstThreshold = ThirstThreshold.Parched;

    /// <summary>
    /// The default weights add up to 0.7326. Loot has a cooldown below but no weight in this table.
    /// </summary>
    [DataField] public Dictionary<CrewletActivity, float> IdleWeights = new()
    {
        [CrewletActivity.Stare] = 0.048f,
        [CrewletActivity.Glance] = 0.0156f,
        [CrewletActivity.Knock] = 0.048f,
        [CrewletActivity.Dance] = 0.0424f,
        [CrewletActivity.Hug] = 0.0055f,
        [CrewletActivity.Tag] = 0.01f,
        [CrewletActivity.Honk] = 0.04f,
        [CrewletActivity.Wander] = 0.1765f,
        [CrewletActivity.Sit] = 0.0183f,
        [CrewletActivity.Pet] = 0.0183f,
        [CrewletActivity.Dress] = 0.04f,
        [CrewletActivity.Shadow] = 0.08f,
        [CrewletActivity.Habit] = 0.05f,
        [CrewletActivity.Rest] = 0.03f,
        [CrewletActivity.Mimic] = 0.06f,
        [CrewletActivity.Mop] = 0.03f,
        [CrewletActivity.Hunt] = 0.02f,
    };

    /// <summary>
    /// Only seven activities have an entry here. Stare, Glance, Wander, Sit, Pet, Dress, Shadow,
    /// Habit, Rest, Mimic and Mop have idle weights but no cooldown. Knock and Hunt share the
    /// longest cooldown, ten minutes. For scale, Wander's idle weight of 0.1765 is about 24% of the
    /// weight table's total.
    /// </summary>
    [DataField] public Dictionary<CrewletActivity, TimeSpan> ActivityCooldowns = new()
    {
        [CrewletActivity.Dance] = TimeSpan.FromSeconds(10),
        [CrewletActivity.Loot] = TimeSpan.FromSeconds(20),
        [CrewletActivity.Knock] = TimeSpan.FromMinutes(10),
        [CrewletActivity.Hug] = TimeSpan.FromSeconds(60),
        [CrewletActivity.Tag] = TimeSpan.FromSeconds(60),
        [CrewletActivity.Honk] = TimeSpan.FromSeconds(30),
        [CrewletActivity.Hunt] = TimeSpan.FromMinutes(10),
    };

    /// <summary>
    /// Nullable like the other whitelists. The effect fields below hold entity prototype ids.
    /// </summary>
    [DataField] public EntityWhitelist? LootBlacklist;
    [DataField] public EntProtoId PortalEffect = "CrewletPortal";
    [DataField] public EntProtoId PortalGulpEffect = "CrewletPortalGulp";
    [DataField] public EntProtoId PortalExitEffect = "CrewletPortalExit";
    [DataField] public EntProtoId GlowEffect = "CrewletGlow";
    /// <summary>
    /// FleshFormTime and MergeTime are five seconds each, and MergeRetry is twenty.
    /// </summary>
    [DataField] public EntProtoId FleshForm = "CrewletFleshForm";
    [DataField] public TimeSpan FleshFormTime = TimeSpan.FromSeconds(5);
    /// <summary>
    /// An entity prototype id, AnomalyCoreFlesh by default.
    /// </summary>
    [DataField] public EntProtoId MergeCore = "AnomalyCoreFlesh";
    [DataField] public float MergeNoticeRange = 5f;
    [DataField] public TimeSpan MergeTime = TimeSpan.FromSeconds(5);
    [DataField] public TimeSpan MergeRetry = TimeSpan.FromSeconds(20);
    [DataField] public SoundSpecifier MergeStartSound = new SoundPathSpecifier("/Audio/Voice/Slime/slime_squish.ogg");
    [DataField] public SoundSpecifier MergeSound = new SoundPathSpecifier("/Audio/Effects/demon_consume.ogg");
    [DataField] public LocId MergeStartText = "crewlet-merge-start";
    [DataField] public LocId MergeText = "crewlet-merge";
    [DataField] public LocId LookingText = "crewlet-looking";
    [DataField] public LocId StareLine = "crewlet-stare";
    [DataField] public LocId FormToolText = "crewlet-form-tool";
    /// <summary>
    /// The same gib collection as BloodWaveSound, but AudioParams.Default.WithVolume(-3f) lowers it
    /// by three decibels.
    /// </summary>
    [DataField] public SoundSpecifier FormToolSound = new SoundCollectionSpecifier("gib", AudioParams.Default.WithVolume(-3f));
    /// <summary>
    /// Reagent prototype ids kept in a list, so their order is preserved.
    /// </summary>
    [DataField] public List<ProtoId<ReagentPrototype>> FormReagents = ["Water", "SpaceCleaner"];
    [DataField] public float ToolStockFraction = 0.5f;
    [DataField] public LocId RecallLine = "crewlet-recall";
    [DataField] public LocId DreadText = "crewlet-dread";

    #endregion CONFIGURATION
    #region STATE

    /// <summary>
    /// Active is false, Activity is None and Step is Start by default, so a newly added component
    /// begins with no activity set.
    /// </summary>
    [DataField] public bool Active;
    [DataField] public CrewletActivity Activity = CrewletActivity.None;
    [DataField] public CrewletStep Step = CrewletStep.Start;
    [DataField] public EntityUid? Target;
    /// <summary>
    /// EntityCoordinates is a position relative to a parent entity, not a world position. Its
    /// default value refers to an invalid entity.
    /// </summary>
    [DataField] public EntityCoordinates Destination;
    [DataField] public float MoveRange;
    [DataField] public int Count;
    /// <summary>
    /// Saved as an offset from the current game time through TimeOffsetSerializer. Because it is an
    /// AutoPausedField, it also moves forward by the paused span when the entity is unpaused.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan StepEnds;
    /// <summary>
    /// LastTally, Mixup, OwnerLine, OwnerLineAt and Candidate have no DataField, so they are not
    /// saved and reset to null or zero after a load. OwnerLineAt is also not pause-shifted.
    /// </summary>
    public CrewletWatch? LastTally;
    public CrewletHabit? Mixup;
    public string? OwnerLine;
    public TimeSpan OwnerLineAt;
    public EntityUid? Candidate;
    [DataField] public EntityUid? KnownOwner;
    [DataField] public bool Greeted;
    /// <summary>
    /// In the nullable timestamps, null means no recorded time. A value is a game time that shifts
    /// on pause like the others.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan? ApartSince;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan? OwnerCryoSince;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan RestUntil;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan StayUntil;
    /// <summary>
    /// Maps strings to entities. Because it is a DataField, its entity ids are saved with the
    /// component.
    /// </summary>
    [DataField] public Dictionary<string, EntityUid> OwnerCastoffs = [];
    [DataField] public EntityUid? RetaliationTarget;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan RetaliateUntil;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan HuntUntil;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan CrewletFightStart;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan LastCrewletFight;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan CrewletTruceUntil;
    [DataField] public EntityUid? Hugger;
    /// <summary>
    /// Defaults to the enum's zero value, as Posture does.
    /// </summary>
    [DataField] public CrewletHugResponse HugResponse;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan HugReactionUntil;
    [DataField] public EntityUid? Rival;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan JealousUntil;
    [DataField] public EntityUid? Examiner;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan StareReactionUntil;
    [DataField] public EntityUid? FetchItem;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan FetchUntil;
    [DataField] public bool Summoned;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan WorryUntil;
    [DataField] public string? WearSlot;
    [DataField] public CrewletPosture Posture;
    /// <summary>
    /// A set of integers, each held once.
    /// </summary>
    [DataField] public HashSet<int> TaughtUses = [];
    [DataField] public bool NameCalled;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan NextNameResponse;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan NextDislikeLine;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan NextDislikeRare;
    [DataField] public EntityUid? Door;
    [DataField] public int DoorTries;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan NextDoorTry;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan NextScan;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan NextVocalize;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan NextTypingRoll;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan NextWakeRoll;
    /// <summary>
    /// Nullable, unlike NextTypingRoll, so null stands for no recorded end time.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan? TypingEnds;
    [DataField] public string? PendingLine;
    [DataField] public bool InCombat;
    [DataField] public ProtoId<EmotePrototype>? PendingEmote;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan PendingEmoteAt;
    [DataField] public List<ProtoId<EmotePrototype>> Emotes = [];
    [DataField] public EntityUid? HelloCandidate;
    [DataField] public EntityUid? RecognizeCandidate;
    [DataField] public EntityUid? GiftRecipient;
    [DataField] public EntityUid? Tagger;
    [DataField] public int TagCount;
    [DataField] public CrewletToolAction ToolAction;
    [DataField] public EntityUid? ToolTarget;
    [DataField] public CrewletHabitKey? ToolHabit;
    [DataField] public EntityUid? FormedTool;
    [DataField] public int Chain;
    [DataField] public CrewletHabitKey? LastHabit;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan UntrainUntil;
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan NextVerbTry;
    [DataField] public EntityCoordinates ToolSpot;
    /// <summary>
    /// These three dictionaries are AutoPausedField but have no TimeOffsetSerializer, so their
    /// TimeSpans are written as stored rather than as offsets. All three start empty.
    /// </summary>
    [DataField, AutoPausedField] public Dictionary<CrewletActivity, TimeSpan> ActivityReadyAt = [];
    [DataField, AutoPausedField] public Dictionary<EntityUid, TimeSpan> TargetReadyAt = [];
    [DataField, AutoPausedField] public Dictionary<EntityUid, TimeSpan> HelloReadyAt = [];
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField] public TimeSpan CrewletHelloReadyAt;
    /// <summary>
    /// Habits, Routines and Casts are serialized and start empty. Casts keys entity prototype ids
    /// to entities.
    /// </summary>
    [DataField] public List<CrewletHabit> Habits = [];
    [DataField] public List<CrewletRoutine> Routines = [];
    [DataField] public Dictionary<EntProtoId, EntityUid> Casts = [];

    /// <summary>
    /// From here on the collections are readonly references without DataField. The containers are
    /// never reassigned, only their contents change, and none of it is saved.
    /// </summary>
    public readonly List<CrewletWatch> Watches = [];
    public readonly HashSet<EntityUid> ChainTargets = [];
    public readonly Dictionary<CrewletHabitKey, BoundUserInterfaceMessage> Presses = [];
    /// <summary>
    /// Nearby and Arrivals are sets, so each entity appears in them at most once.
    /// </summary>
    public readonly HashSet<EntityUid> Nearby = [];
    public readonly HashSet<EntityUid> Arrivals = [];
    /// <summary>
    /// Starts at positive infinity, so any finite distance compares smaller than the unset value.
    /// </summary>
    public float OwnerDistance = float.PositiveInfinity;
    /// <summary>
    /// Twelve category lists of entity ids follow. As Lists, they keep insertion order and can hold
    /// the same id more than once.
    /// </summary>
    public readonly List<EntityUid> People = [];
    public readonly List<EntityUid> Sleepers = [];
    public readonly List<EntityUid> Animals = [];
    public readonly List<EntityUid> Prey = [];
    public readonly List<EntityUid> Items = [];
    public readonly List<EntityUid> Tables = [];
    public readonly List<EntityUid> Windows = [];
    public readonly List<EntityUid> Seats = [];
    public readonly List<EntityUid> Puddles = [];
    public readonly List<EntityUid> Edibles = [];
    public readonly List<EntityUid> Crewlets = [];
    public readonly List<EntityUid> Anomalies = [];
    /// <summary>
    /// A nullable DoAfterId that is not serialized, so it is null after a load.
    /// </summary>
    public DoAfterId? ActivityDoAfter;
    /// <summary>
    /// A plain bool without DataField, so it is false after a load.
    /// </summary>
    public bool Scanned;

    #endregion STATE
}

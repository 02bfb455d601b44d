// Stand-in for the base game's shared round events: Content.Shared.GameTicking.
namespace Content.Shared.GameTicking
{
    public enum GameRunLevel
    {
        PreRoundLobby = 0,
        InRound = 1,
        PostRound = 2,
    }

    /// <summary>Raised when the round-end summary goes out to the players.</summary>
    public sealed class RoundEndMessageEvent : EntityEventArgs;

    /// <summary>Raised when a round is cleaned up for the next one.</summary>
    public sealed class RoundRestartCleanupEvent : EntityEventArgs;
}

namespace Content.Shared.GameTicking
{
    /// <summary>Raised when a player's mob has spawned into the round.</summary>
    public sealed class PlayerSpawnCompleteEvent(EntityUid mob, bool lateJoin) : EntityEventArgs
    {
        public EntityUid Mob { get; } = mob;
        public bool LateJoin { get; } = lateJoin;
    }
}

namespace Content.Shared.GameTicking.Components
{
    /// <summary>On every game rule entity: what the rule costs the game director and how many players it needs.</summary>
    [RegisterComponent]
    public sealed partial class GameRuleComponent : Component
    {
        [DataField]
        public float? ChaosScore;

        [DataField]
        public int MinPlayers;
    }

    /// <summary>On a game rule while it runs.</summary>
    [RegisterComponent]
    public sealed partial class ActiveGameRuleComponent : Component;

    [RegisterComponent]
    public sealed partial class EndedGameRuleComponent : Component;

    /// <summary>A rule added in a round starts only this long after it was added.</summary>
    [RegisterComponent]
    public sealed partial class DelayedStartRuleComponent : Component
    {
        [DataField]
        public TimeSpan Delay;

        [ViewVariables]
        public TimeSpan RuleStartTime;
    }

    [ByRefEvent]
    public readonly record struct GameRuleAddedEvent(EntityUid RuleEntity, string RuleId);

    [ByRefEvent]
    public readonly record struct GameRuleStartedEvent(EntityUid RuleEntity, string RuleId);

    [ByRefEvent]
    public readonly record struct GameRuleEndedEvent(EntityUid RuleEntity, string RuleId);
}

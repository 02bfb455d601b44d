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
    public sealed class PlayerSpawnCompleteEvent(EntityUid mob, Robust.Shared.Player.ICommonSession player, string? jobId, bool lateJoin,
        EntityUid station, Content.Shared.Preferences.HumanoidCharacterProfile profile) : EntityEventArgs
    {
        public EntityUid Mob { get; } = mob;
        public bool LateJoin { get; } = lateJoin;
        public Robust.Shared.Player.ICommonSession Player { get; } = player;
        public string? JobId { get; } = jobId;
        public EntityUid Station { get; } = station;
        public Content.Shared.Preferences.HumanoidCharacterProfile Profile { get; } = profile;
    }
}

namespace Content.Shared.GameTicking.Components
{
    /// <summary>A game rule's entity: when it started, what it costs the game director and how many players it needs.</summary>
    [RegisterComponent]
    public sealed partial class GameRuleComponent : Component
    {
        public TimeSpan ActivatedAt;

        [DataField]
        public float? ChaosScore;

        [DataField]
        public int MinPlayers;
    }

    /// <summary>On a game rule's entity while the rule runs.</summary>
    [RegisterComponent]
    public sealed partial class ActiveGameRuleComponent : Component;

    /// <summary>A rule added in a round starts only this long after it was added.</summary>
    [RegisterComponent]
    public sealed partial class DelayedStartRuleComponent : Component
    {
        [DataField]
        public TimeSpan Delay;

        [ViewVariables]
        public TimeSpan RuleStartTime;
    }

    /// <summary>Raised on a game rule's entity, and broadcast, when it is added.</summary>
    public sealed class GameRuleAddedEvent(EntityUid ruleEntity, string ruleId) : EntityEventArgs
    {
        public EntityUid RuleEntity { get; } = ruleEntity;
        public string RuleId { get; } = ruleId;
    }

    /// <summary>Raised on a game rule's entity, and broadcast, when it starts.</summary>
    public sealed class GameRuleStartedEvent(EntityUid ruleEntity, string ruleId) : EntityEventArgs
    {
        public EntityUid RuleEntity { get; } = ruleEntity;
        public string RuleId { get; } = ruleId;
    }
}

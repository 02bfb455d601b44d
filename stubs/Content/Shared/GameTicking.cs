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
    /// <summary>On a game rule while it runs.</summary>
    [RegisterComponent]
    public sealed partial class ActiveGameRuleComponent : Component;
}

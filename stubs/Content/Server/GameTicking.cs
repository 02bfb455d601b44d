// Stand-in for the base game's round flow: Content.Server.GameTicking (the game ticker, presets and round events).
using Content.Server.GameTicking.Events;
using Content.Server.GameTicking.Presets;
using Content.Shared.GameTicking;
using Content.Shared.GameTicking.Components;
using Robust.Shared.Prototypes;
using Robust.Shared.Timing;

namespace Content.Server.GameTicking
{
    /// <summary>Runs rounds: a round starts with its preset, ends with its summary and is cleaned up on restart.</summary>
    public sealed class GameTicker : EntitySystem
    {
        [Dependency] private readonly IGameTiming _timing = default!;

        public GameRunLevel RunLevel { get; private set; } = GameRunLevel.PreRoundLobby;

        /// <summary>The preset chosen for the next round.</summary>
        public GamePresetPrototype? Preset { get; set; }

        /// <summary>The preset of the running round.</summary>
        public GamePresetPrototype? CurrentPreset { get; private set; }

        public TimeSpan RoundStartTimeSpan { get; private set; }

        public TimeSpan RoundDuration() => _timing.CurTime - RoundStartTimeSpan;

        /// <summary>The number of the running (or last) round, counted from 1.</summary>
        public int RoundId { get; private set; }

        public void StartRound()
        {
            RoundId++;
            CurrentPreset = Preset;
            RaiseLocalEvent(new RoundStartingEvent());
            RoundStartTimeSpan = _timing.CurTime;
            RunLevel = GameRunLevel.InRound;
        }

        /// <summary>The summary is gathered before the end message goes out.</summary>
        public void EndRound()
        {
            RunLevel = GameRunLevel.PostRound;
            RaiseLocalEvent(new RoundEndTextAppendEvent());
            RaiseLocalEvent(new RoundEndMessageEvent());
        }

        /// <summary>Spawns the rule's entity, marks it active and started, and raises <see cref="GameRuleStartedEvent"/> on it.</summary>
        public EntityUid StartGameRule(string ruleId)
        {
            var rule = Spawn(ruleId);
            var comp = EnsureComp<GameRuleComponent>(rule);
            EnsureComp<ActiveGameRuleComponent>(rule);
            comp.ActivatedAt = _timing.CurTime;
            RaiseLocalEvent(rule, new GameRuleStartedEvent(rule, ruleId));
            return rule;
        }

        public void RestartRound()
        {
            RaiseLocalEvent(new RoundRestartCleanupEvent());
            CurrentPreset = null;
            RunLevel = GameRunLevel.PreRoundLobby;
        }
    }

    /// <summary>Raised when the round ends, for systems to add to its summary.</summary>
    public sealed class RoundEndTextAppendEvent : EntityEventArgs;
}

namespace Content.Server.GameTicking.Events
{
    /// <summary>Raised as a round starts, before anyone spawns.</summary>
    public sealed class RoundStartingEvent : EntityEventArgs;
}

namespace Content.Server.GameTicking.Presets
{
    [Prototype("gamePreset")]
    public sealed class GamePresetPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }
}

namespace Content.Server.GameTicking.Rules
{
    /// <summary>Runs the nuclear operatives rule (named for event order only).</summary>
    public sealed class NukeopsRuleSystem : EntitySystem;
}

namespace Content.Server.GameTicking.Rules.Components
{
    public enum WinCondition : byte
    {
        NukeExploded,
    }

    /// <summary>The nuclear operatives rule; WinConditions are what happened this round.</summary>
    [RegisterComponent]
    public sealed partial class NukeopsRuleComponent : Component
    {
        [DataField]
        public List<WinCondition> WinConditions = new();
    }
}

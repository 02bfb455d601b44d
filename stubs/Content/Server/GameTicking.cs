// Stand-in for the base game's round flow: Content.Server.GameTicking (the game ticker, game rules, presets and round events).
using Content.Server.GameTicking.Events;
using Content.Server.GameTicking.Presets;
using Content.Server.Maps;
using Content.Shared.CCVar;
using Content.Shared.GameTicking;
using Content.Shared.GameTicking.Components;
using Robust.Server.Player;
using Robust.Shared.Configuration;
using Robust.Shared.Enums;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Server.GameTicking
{
    /// <summary>Runs rounds: a round starts with its preset, ends with its summary and is cleaned up on restart.</summary>
    public sealed class GameTicker : EntitySystem
    {
        [Dependency] private readonly IConfigurationManager _cfg = default!;
        [Dependency] private readonly IPlayerManager _players = default!;
        [Dependency] private readonly IPrototypeManager _prototypes = default!;
        [Dependency] private readonly IGameTiming _timing = default!;
        [Dependency] private readonly IGameMapManager _gameMap = default!;

        /// <summary>Every rule added this round, with the round time it was added at.</summary>
        public readonly List<(TimeSpan Time, string RuleId)> AllPreviousGameRules = new();

        public override void Initialize()
        {
            Subs.CVar(_cfg, CCVars.GameLobbyDefaultPreset,
                id => Preset = _prototypes.TryIndex<GamePresetPrototype>(id, out var preset) ? preset : null, true);
        }

        /// <summary>Starts the delayed rules whose time has come.</summary>
        public override void Update(float frameTime)
        {
            var query = EntityQueryEnumerator<DelayedStartRuleComponent, GameRuleComponent>();
            while (query.MoveNext(out var uid, out var delayed, out _))
            {
                if (delayed.RuleStartTime == TimeSpan.Zero || _timing.CurTime < delayed.RuleStartTime)
                    continue;
                RemComp<DelayedStartRuleComponent>(uid);
                StartGameRule(uid);
            }
        }

        /// <summary>Players who have joined the game.</summary>
        public int ReadyPlayerCount() => _players.Sessions.Count(s => s.Status == SessionStatus.InGame);

        /// <summary>Spawns the rule entity and raises <see cref="GameRuleAddedEvent"/>; in a round it also starts, or waits its delay.</summary>
        public EntityUid AddGameRule(string ruleId)
        {
            var uid = Spawn(ruleId);
            EnsureComp<GameRuleComponent>(uid);
            AllPreviousGameRules.Add((RoundDuration(), ruleId));
            RaiseLocalEvent(uid, new GameRuleAddedEvent(uid, ruleId), true);

            if (RunLevel == GameRunLevel.InRound)
            {
                if (TryComp<DelayedStartRuleComponent>(uid, out var delayed))
                    delayed.RuleStartTime = _timing.CurTime + delayed.Delay;
                else
                    StartGameRule(uid);
            }

            return uid;
        }

        public bool StartGameRule(EntityUid uid)
        {
            if (!HasComp<GameRuleComponent>(uid) || HasComp<ActiveGameRuleComponent>(uid))
                return false;
            AddComp<ActiveGameRuleComponent>(uid);
            Comp<GameRuleComponent>(uid).ActivatedAt = _timing.CurTime;
            RaiseLocalEvent(uid, new GameRuleStartedEvent(uid, Prototype(uid)?.ID ?? ""), true);
            return true;
        }

        public GameRunLevel RunLevel { get; private set; } = GameRunLevel.PreRoundLobby;

        /// <summary>The preset chosen for the next round.</summary>
        public GamePresetPrototype? Preset { get; set; }

        /// <summary>The preset of the running round.</summary>
        public GamePresetPrototype? CurrentPreset { get; private set; }

        public TimeSpan RoundStartTimeSpan { get; private set; }

        public TimeSpan RoundDuration() => _timing.CurTime - RoundStartTimeSpan;

        /// <summary>The number of the running (or last) round, counted from 1.</summary>
        public int RoundId { get; private set; }

        /// <summary>The round runs on the game map that game.map names; the preset's rules are added and started once it runs.</summary>
        public void StartRound()
        {
            RoundId++;
            CurrentPreset = Preset;
            _gameMap.SelectMap(_cfg.GetCVar(CCVars.GameMap));
            RaiseLocalEvent(new RoundStartingEvent());
            RoundStartTimeSpan = _timing.CurTime;
            RunLevel = GameRunLevel.InRound;
            foreach (var rule in CurrentPreset?.Rules ?? [])
                AddGameRule(rule);
        }

        /// <summary>The summary is gathered before the end message goes out.</summary>
        public void EndRound()
        {
            RunLevel = GameRunLevel.PostRound;
            RaiseLocalEvent(new RoundEndTextAppendEvent());
            RaiseLocalEvent(new RoundEndMessageEvent());
        }

        /// <summary>Adds the rule and starts it, in a round or not.</summary>
        public EntityUid StartGameRule(string ruleId)
        {
            var uid = AddGameRule(ruleId);
            StartGameRule(uid);
            return uid;
        }

        /// <summary>The round's rules go with it.</summary>
        public void RestartRound()
        {
            RaiseLocalEvent(new RoundRestartCleanupEvent());
            var rules = new List<EntityUid>();
            var query = EntityQueryEnumerator<GameRuleComponent>();
            while (query.MoveNext(out var rule, out _))
                rules.Add(rule);
            foreach (var rule in rules)
                Del(rule);
            AllPreviousGameRules.Clear();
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

        /// <summary>The game rule entities a round of this preset starts with.</summary>
        [DataField] public List<EntProtoId> Rules = new();
    }
}

namespace Content.Server.GameTicking.Rules
{
    /// <summary>Calls the rule's hooks for each rule entity with <typeparamref name="T"/>: when added and started, and each tick while active.</summary>
    public abstract partial class GameRuleSystem<T> : EntitySystem where T : IComponent
    {
        [Dependency] protected readonly IPrototypeManager PrototypeManager = default!;
        [Dependency] protected readonly IRobustRandom RobustRandom = default!;
        [Dependency] protected readonly GameTicker GameTicker = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<T, GameRuleAddedEvent>(OnAdded);
            SubscribeLocalEvent<T, GameRuleStartedEvent>(OnStarted);
        }

        private void OnAdded(EntityUid uid, T component, GameRuleAddedEvent args)
        {
            if (TryComp<GameRuleComponent>(uid, out var rule))
                Added(uid, component, rule, args);
        }

        private void OnStarted(EntityUid uid, T component, GameRuleStartedEvent args)
        {
            if (TryComp<GameRuleComponent>(uid, out var rule))
                Started(uid, component, rule, args);
        }

        protected virtual void Added(EntityUid uid, T component, GameRuleComponent gameRule, GameRuleAddedEvent args) { }
        protected virtual void Started(EntityUid uid, T component, GameRuleComponent gameRule, GameRuleStartedEvent args) { }
        protected virtual void ActiveTick(EntityUid uid, T component, GameRuleComponent gameRule, float frameTime) { }

        public override void Update(float frameTime)
        {
            base.Update(frameTime);
            var query = EntityQueryEnumerator<ActiveGameRuleComponent, T, GameRuleComponent>();
            while (query.MoveNext(out var uid, out _, out var component, out var rule))
                ActiveTick(uid, component, rule, frameTime);
        }
    }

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

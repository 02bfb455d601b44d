/*
 * Gives crewlets three speech behaviours. Each frame, disguised crewlets that have no mind replay
 * a phrase stored in their husk's parrot memory and play an emote from the husk's brain, each on
 * its own random timer. A crewlet learns phrases spoken by its owner into its own parrot memory.
 * The accent replaces first-person words with the crewlet's name.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Content.Omu.Shared.Crewlet;
using Content.Server.Administration.Logs;
using Content.Server.Chat.Systems;
using Content.Server.Mind;
using Content.Shared.ActionBlocker;
using Content.Shared.Administration.Logs;
using Content.Shared.Animals.Components;
using Content.Shared.Chat;
using Content.Shared.Database;
using Content.Shared.Chat.Prototypes;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Content.Shared.Speech;
using Robust.Shared.GameObjects;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Crewlet;

public sealed class CrewletSpeechSystem : EntitySystem
{
    /// <summary>
    /// Contractions come before the bare "I" in the pattern, because a word boundary falls before
    /// the apostrophe and "I" alone would otherwise match first. Both straight and curly
    /// apostrophes are accepted.
    /// </summary>
    private static readonly Regex FirstPersonWord = new(@"\b(I['’]m|I['’]ve|I['’]ll|I['’]d|myself|mine|my|me|I)\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    [Dependency] private readonly IAdminLogManager _adminLogger = null!;
    [Dependency] private readonly IGameTiming _timing = null!;
    [Dependency] private readonly IRobustRandom _random = null!;
    [Dependency] private readonly ActionBlockerSystem _actionBlocker = null!;
    [Dependency] private readonly ChatSystem _chat = null!;
    [Dependency] private readonly MindSystem _mind = null!;
    [Dependency] private readonly MobStateSystem _mobState = null!;

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<CrewletComponent, ListenEvent>(OnListen);
        SubscribeLocalEvent<CrewletAccentComponent, AccentGetEvent>(OnAccentGet);
        SubscribeLocalEvent<CrewletChatterComponent, MapInitEvent>(OnChatterMapInit);
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);
        var time = _timing.CurTime;
        var enumerator = EntityQueryEnumerator<CrewletChatterComponent, CrewletDisguiseComponent>();
        while (enumerator.MoveNext(out var uid, out var chatter, out var disguise))
        {
            // Entities with a mind are skipped entirely, and their timers are not advanced.
            if (_mind.TryGetMind(uid, out _, out _, null, null))
                continue;

            if (time >= chatter.NextLine)
            {
                // The next time is rescheduled even when nothing is said, so a failed attempt
                // waits a full random interval.
                chatter.NextLine = time + _random.Next(chatter.MinInterval, chatter.MaxInterval);

                // Phrases come from the husk's memory, not from the crewlet's own memory.
                if (TryComp(disguise.Husk, out ParrotMemoryComponent? parrot) &&
                    parrot.SpeechMemories.Count > 0 &&
                    _actionBlocker.CanSpeak(uid))
                {
                    var memory = _random.Pick(parrot.SpeechMemories);
                    _chat.TrySendInGameICMessage(uid, memory.Message, InGameICChatType.Speak, false);
                }
            }

            if (time >= chatter.NextEmote)
            {
                chatter.NextEmote = time + _random.Next(chatter.MinInterval, chatter.MaxInterval);

                if (TryComp(disguise.Husk, out CrewletBrainComponent? brain) && brain.Emotes.Count > 0)
                    _chat.TryEmoteWithChat(uid, _random.Pick(brain.Emotes));
            }
        }
    }

    private void OnChatterMapInit(Entity<CrewletChatterComponent> ent, ref MapInitEvent args)
    {
        var time = _timing.CurTime;
        // Line and emote timers are drawn separately, so the two do not fire together.
        ent.Comp.NextLine = time + _random.Next(ent.Comp.MinInterval, ent.Comp.MaxInterval);
        ent.Comp.NextEmote = time + _random.Next(ent.Comp.MinInterval, ent.Comp.MaxInterval);
    }

    private void OnListen(Entity<CrewletComponent> ent, ref ListenEvent args)
    {
        // Only the owner's speech is learned, and only while the crewlet is not incapacitated and
        // its learning cooldown has passed.
        if (args.Source != ent.Comp.CrewletOwner ||
            !TryComp(ent, out ParrotMemoryComponent? memory) ||
            _mobState.IsIncapacitated(ent) ||
            _timing.CurTime < memory.NextLearnInterval)
            return;

        var message = args.Message.Trim();
        // Messages that are empty after trimming, contain '~', or fall outside the length bounds
        // are ignored.
        if (message.Length == 0 ||
            message.Contains('~') ||
            message.Length < memory.MinEntryLength ||
            message.Length > memory.MaxEntryLength)
            return;

        // The cooldown starts before the chance roll, so a failed roll still uses it up.
        memory.NextLearnInterval = _timing.CurTime + memory.LearnCooldown;
        if (!_random.Prob(memory.LearnChance))
            return;

        _adminLogger.Add(LogType.Chat, $"{ToPrettyString(ent.Owner)} learned \"{message}\" from {ToPrettyString(args.Source)}");

        // The entry's user id is null when the speaker has no mind.
        var ckey = _mind.TryGetMind(args.Source, out _, out var mind, null, null) ? mind.UserId : null;
        var entry = new SpeechMemory(ckey, message);
        // Once memory is full, a random slot is overwritten, so the count stays at
        // MaxSpeechMemory.
        if (memory.SpeechMemories.Count < memory.MaxSpeechMemory)
            memory.SpeechMemories.Add(entry);
        else
            memory.SpeechMemories[_random.Next(memory.SpeechMemories.Count)] = entry;
    }

    private void OnAccentGet(Entity<CrewletAccentComponent> ent, ref AccentGetEvent args)
    {
        var name = ent.Comp.Name;
        args.Message = FirstPersonWord.Replace(args.Message, match => ReplaceWord(match.Value, name));
    }

    private static string ReplaceWord(string word, string name)
    {
        var replacement = word.ToLowerInvariant().Replace('’', '\'') switch
        {
            "i'm" => name + " is",
            "i've" => name + " has",
            "i'll" => name + " will",
            "i'd" => name + " would",
            "my" or "mine" => name + "'s",
            _ => name,
        };

        var letters = word.Where(char.IsLetter).ToList();
        // Words of two or more letters that are all upper case are treated as shouting, so "I'M"
        // becomes "BOB IS". A bare "I" has one letter and gives "Bob", and "Me" gives "Bob".
        return letters.Count >= 2 && letters.All(char.IsUpper)
            ? replacement.ToUpperInvariant()
            : replacement;
    }
}

// Stand-in for the base game's chat: Content.Shared.Chat (speech events and emotes). Nothing is sent; each emote is recorded and logged.
using Content.Shared.Chat.Prototypes;
using Robust.Shared.Prototypes;

namespace Content.Shared.Chat;

public enum ChatTransmitRange : byte
{
    Normal,
    GhostRangeLimit,
    HideChat,
    NoGhosts,
}

/// <summary>Raised on a speaker before its message goes out, for accents and the like to rewrite it.</summary>
public sealed class TransformSpeechEvent(EntityUid sender, string message) : EntityEventArgs
{
    public readonly EntityUid Sender = sender;
    public string Message = message;
}

/// <summary>Raised on an entity once it has said the message.</summary>
public sealed class EntitySpokeEvent(EntityUid source, string message) : EntityEventArgs
{
    public readonly EntityUid Source = source;
    public readonly string Message = message;
}

public abstract class SharedChatSystem : EntitySystem
{
    [Dependency] private readonly IPrototypeManager _prototypes = default!;

    /// <summary>Every emote performed, in order.</summary>
    public readonly List<(EntityUid Source, string Emote)> Emotes = new();

    /// <summary>Performs the emote; false when there is no such emote.</summary>
    public bool TryEmoteWithChat(EntityUid source, ProtoId<EmotePrototype> emote, ChatTransmitRange range = ChatTransmitRange.Normal,
        bool hideLog = false, string? nameOverride = null, bool ignoreActionBlocker = false, bool forceEmote = false)
    {
        if (!_prototypes.HasIndex(emote))
            return false;
        Emotes.Add((source, emote));
        Log.Info($"{nameOverride ?? Name(source)} emotes {emote}");
        return true;
    }
}

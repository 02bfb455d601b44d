// Stand-in for the base game's server chat: Content.Server.Chat.Systems, and its suicide: Content.Server.Chat (named for event order only).
using Content.Shared.Chat;

namespace Content.Server.Chat.Systems
{
    public sealed class ChatSystem : SharedChatSystem;
}

namespace Content.Server.Chat
{
    public sealed class SuicideSystem : EntitySystem;
}

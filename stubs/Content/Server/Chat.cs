// Stand-in for the base game's server chat: Content.Server.Chat.Systems.
using Content.Shared.Chat;

namespace Content.Server.Chat.Systems;

public sealed class ChatSystem : SharedChatSystem;

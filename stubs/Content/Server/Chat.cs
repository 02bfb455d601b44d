// Stand-in for the base game's suicide: Content.Server.Chat (named for event order only).
namespace Content.Server.Chat;

public sealed class SuicideSystem : EntitySystem;

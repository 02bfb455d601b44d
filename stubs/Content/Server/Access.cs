// Stand-in for the base game's server ID cards: Content.Server.Access.Systems (named for event order only).
namespace Content.Server.Access.Systems;

public sealed class IdCardSystem : EntitySystem;

// Stand-in for the base game's server minds: Content.Server.Mind.
using Content.Shared.Mind;

namespace Content.Server.Mind;

public sealed class MindSystem : SharedMindSystem;

// Stand-in for the base game's climbing: Content.Shared.Climbing.Systems. Only named, to order drops after it.
namespace Content.Shared.Climbing.Systems;

public sealed class ClimbSystem : EntitySystem;

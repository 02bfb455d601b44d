// Stand-in for the base game's critical-state actions: Content.Server.Mobs.
namespace Content.Server.Mobs;

/// <summary>Handles the actions of a mob in critical state, such as succumbing.</summary>
public sealed class CritMobActionsSystem : EntitySystem;

// Stand-in for the base game's server smoking: Content.Server.Nutrition.EntitySystems (named for event order only).
namespace Content.Server.Nutrition.EntitySystems;

public sealed class SmokingSystem : EntitySystem;

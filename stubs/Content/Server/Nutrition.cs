// Stand-in for the base game's server smoking: Content.Server.Nutrition.EntitySystems (named for event order only).
namespace Content.Server.Nutrition.EntitySystems
{
    public sealed class SmokingSystem : EntitySystem;
}

namespace Content.Server.Nutrition.Components
{
    /// <summary>Food that only the desperate eat.</summary>
    [RegisterComponent]
    public sealed partial class BadFoodComponent : Component;

    [RegisterComponent]
    public sealed partial class BadDrinkComponent : Component;
}

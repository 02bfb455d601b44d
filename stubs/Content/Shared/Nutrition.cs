// Stand-in for the base game's eating and smoking: Content.Shared.Nutrition.
namespace Content.Shared.Nutrition
{
    /// <summary>Raised on food, a mob included, once it is eaten up; User is the eater.</summary>
    [ByRefEvent]
    public record struct FullyEatenEvent(EntityUid User);
}

namespace Content.Shared.Nutrition.Components
{
    /// <summary>Something smoked, such as a cigarette.</summary>
    [RegisterComponent]
    public sealed partial class SmokableComponent : Component;

    /// <summary>Raised on a smokable when it has burnt all it held.</summary>
    [ByRefEvent]
    public readonly record struct SmokableSolutionEmptyEvent;
}

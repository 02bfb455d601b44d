// Stand-in for the base game's eating: Content.Shared.Nutrition.
namespace Content.Shared.Nutrition;

/// <summary>Raised on food, a mob included, once it is eaten up; User is the eater.</summary>
[ByRefEvent]
public record struct FullyEatenEvent(EntityUid User);

// Stand-in for another fork's thaven moods: Content.Shared._Impstation.Thaven.Components.
namespace Content.Shared._Impstation.Thaven.Components;

/// <summary>A thaven, who follows moods.</summary>
[RegisterComponent]
public sealed partial class ThavenMoodsComponent : Component;

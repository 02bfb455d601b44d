// Stand-in for the base game's assorted traits: Content.Shared.Traits.Assorted.
namespace Content.Shared.Traits.Assorted;

/// <summary>Someone who falls asleep now and then.</summary>
[RegisterComponent]
public sealed partial class NarcolepsyComponent : Component;

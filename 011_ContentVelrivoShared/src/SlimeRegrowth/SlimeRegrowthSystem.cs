namespace Content.Velrivo.Shared.SlimeRegrowth;

/// <summary>
/// The system that may change slime regrowth; its logic is not in the tree yet.
/// </summary>
public sealed class SlimeRegrowthSystem : EntitySystem;

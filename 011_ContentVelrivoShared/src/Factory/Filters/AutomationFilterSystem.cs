namespace Content.Velrivo.Shared.Factory.Filters;

/// <summary>
/// The system that may change automation filters; its logic is not in the tree yet.
/// </summary>
public sealed class AutomationFilterSystem : EntitySystem;

/// <summary>
/// Whether a name filter lets matching items through or keeps them out.
/// </summary>
[Serializable, Robust.Shared.Serialization.NetSerializable]
public enum NameFilterMode : byte;

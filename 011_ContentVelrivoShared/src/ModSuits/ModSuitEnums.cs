using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.ModSuits;

[Serializable, NetSerializable]
public enum ModSuitState : byte
{
    Inactive,
    Activating,
    Active,
    Deactivating,
}

[Serializable, NetSerializable]
public enum ModSuitVisuals : byte
{
    Sealed,
}

[Serializable, NetSerializable]
public enum ModSuitUiKey : byte
{
    Key,
}

/// <summary>
/// How a module's button works. Passive modules run on their own; usable ones act once per press;
/// the rest toggle, and only one <see cref="Active"/> module is on at a time.
/// </summary>
[Serializable, NetSerializable]
public enum ModModuleType : byte
{
    Passive,
    Usable,
    Toggle,
    Active,
}

/// <summary>
/// Conditions a module may be used in besides worn, active and able to interact.
/// </summary>
[Flags, Serializable, NetSerializable]
public enum ModModuleAllowFlags : byte
{
    None = 0,
    Inactive = 1 << 0,
    Unworn = 1 << 1,
    Incapacitated = 1 << 2,
}

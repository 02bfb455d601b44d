using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModShootingAssistantComponent : Component
{
    /// <summary>
    /// Owning module entity, or null when none is set; networked so clients see the same link.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Module;

    /// <summary>
    /// Current shooting mode.
    /// </summary>
    [DataField, AutoNetworkedField]
    public ModShootingMode Mode;
}

/// <summary>
/// Net-serializable because Mode is sent to clients in component state.
/// </summary>
[Serializable, NetSerializable]
public enum ModShootingMode : byte
{
    /// <summary>
    /// Idle mode, doesn't do anything.
    /// </summary>
    /// <remarks>
    /// This is the default value.
    /// </remarks>
    Off,
    Stormtrooper,
    Sharpshooter,
}

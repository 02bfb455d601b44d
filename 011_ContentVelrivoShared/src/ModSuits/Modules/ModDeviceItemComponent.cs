/*
 * Marks an item entity with an optional reference to a module entity, synced to clients through
 * generated component state.
 */
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModDeviceItemComponent : Component
{
    /// <summary>
    /// Null means no module is linked; the value is sent to clients whenever the component state is
    /// synced.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Module;
}

using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// This component acts like a parameter holder for <see cref="ModHatStabilizerModuleComponent"/>.
/// </summary>
[RegisterComponent, NetworkedComponent]
[AutoGenerateComponentState]
public sealed partial class ModHatHolderComponent : Component
{
    /// <summary>
    /// The same with <see cref="ModHatStabilizerModuleComponent.SlotId"/>
    /// </summary>
    [DataField, AutoNetworkedField]
    public string SlotId = "mod-hat";
}

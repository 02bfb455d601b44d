using Content.Shared.Whitelist;
using Robust.Shared.Audio;
using Robust.Shared.Containers;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent]
[NetworkedComponent]
public sealed partial class ModHolsterModuleComponent : Component
{
    /// <summary>
    /// What entities can go into the holster
    /// </summary>
    [DataField]
    public EntityWhitelist? Whitelist;

    /// <summary>
    /// The ID of the holster container on this module entity
    /// </summary>
    [DataField]
    public string ContainerId = "mod-holster";

    /// <summary>
    /// Not a data field, so prototypes never set it. It stays null until assigned at runtime, and
    /// being a ContainerSlot it holds at most one entity.
    /// </summary>
    [ViewVariables]
    public ContainerSlot Container = default!;

    /// <summary>
    /// Sound that gets played when putting things in the holster
    /// </summary>
    [DataField]
    public SoundSpecifier HolsterSound = new SoundPathSpecifier("/Audio/Weapons/Guns/MagIn/pistol_magin.ogg");

    /// <summary>
    /// Sound that gets played when taking things from the holster
    /// </summary>
    [DataField]
    public SoundSpecifier DrawSound = new SoundPathSpecifier("/Audio/Weapons/Guns/MagOut/pistol_magout.ogg");
}

using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.Whitelist;
using Robust.Shared.Analyzers;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ModSuits.Components;

/// <summary>
/// Component that can refuel compatible core with specified fuel entity.
/// </summary>
[RegisterComponent, NetworkedComponent, Access(typeof(ModCoreSystem))]
public sealed partial class ModCoreRefuelableComponent : Component
{
    /// <summary>
    /// The entity that can be used to refuel this core.
    /// </summary>
    [DataField(required: true)]
    public EntityWhitelist Fuel = new();

    /// <summary>
    /// How much charge core gain per fuel used.
    /// </summary>
    [DataField]
    public float ChargePerFuel = 200f;

    /// <summary>
    /// Refuel sound
    /// </summary>
    [DataField]
    public SoundSpecifier RefuelSound = new SoundPathSpecifier("/Audio/Effects/refill.ogg");
}

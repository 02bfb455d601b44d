using Robust.Shared.Audio;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Analyzers;
namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent]
[AutoGenerateComponentState]
[AutoGenerateComponentPause]
[NetworkedComponent]
public sealed partial class ModEnergyShieldModuleComponent : Component
{
    /// <summary>
    /// Cooldown between charge refills. Starts after the wearer stops being bashed.
    /// </summary>
    [DataField, AutoPausedField, AutoNetworkedField]
    public TimeSpan NextCharge;

    /// <summary>
    /// Not networked, unlike Charges and NextCharge, so clients only ever see the value loaded from
    /// data. Both default to 1.
    /// </summary>
    [DataField]
    public int MaxCharges = 1;

    /// <summary>
    /// How many hits does the module have until it's out of charge.
    /// Should refill if the wearer is not bashed.
    /// </summary>
    [DataField, AutoNetworkedField]
    public int Charges = 1;

    /// <summary>
    /// Also not networked; only NextCharge and Charges sync to clients.
    /// </summary>
    [DataField]
    public TimeSpan RechargeDelay = TimeSpan.FromSeconds(10);

    [DataField]
    public TimeSpan ChargeIncrement = TimeSpan.FromSeconds(1);

    [DataField]
    public float BlockPower = 30f;

    /// <summary>
    /// Nullable, so data may set it to null.
    /// </summary>
    [DataField]
    public SoundSpecifier? BlockSound =
        new SoundPathSpecifier("/Audio/Weapons/block_metal1.ogg");
}

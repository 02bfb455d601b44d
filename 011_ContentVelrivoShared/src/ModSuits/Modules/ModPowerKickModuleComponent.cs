/*
 * Holds a suit module's power kick settings, all loadable from prototype data and synced over the
 * network: throw speed, charge delay, knockdown length, damage, three optional sounds and a charge
 * popup.
 */
using Content.Shared.Damage;
using Robust.Shared.Audio;
using Robust.Shared.GameStates;
using Robust.Shared.Localization;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModPowerKickModuleComponent : Component
{
    [DataField]
    public float ThrowSpeed = 12;

    /// <summary>
    /// Null by default, unlike the hit and charge sounds, which default to audio paths.
    /// </summary>
    [DataField]
    public SoundSpecifier? LaunchSound;

    [DataField]
    public TimeSpan KnockdownTime = TimeSpan.FromSeconds(2);

    [DataField]
    public SoundSpecifier? HitSound = new SoundPathSpecifier("/Audio/Weapons/punch3.ogg");

    /// <summary>
    /// Required, so each prototype using this component must supply its own damage.
    /// </summary>
    [DataField(required: true)]
    public DamageSpecifier Damage = new();

    [DataField]
    public TimeSpan ChargeTime = TimeSpan.FromSeconds(1);

    [DataField]
    public SoundSpecifier? ChargeSound = new SoundPathSpecifier("/Audio/Mecha/sound_mecha_hydraulic.ogg");

    [DataField]
    public LocId ChargePopup = "modsuit-power-kick-charge";
}
